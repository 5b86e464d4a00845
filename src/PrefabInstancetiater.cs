/*
 * Listens for tracking changes on the same object's Vuforia TrackableBehaviour and keeps one
 * instance of a prefab as its child while the target is detected, tracked or extended-tracked.
 * Each found status spawns the model only if none exists, placing it at the set local position and
 * scale and enabling the renderers and colliders under this object. Every other status destroys
 * the model, so the next sighting spawns a fresh one. SetModelTransformTag lets other code retag
 * the current model.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabInstancetiater : MonoBehaviour, Vuforia.ITrackableEventHandler
{
    private Vuforia.TrackableBehaviour mTrackableBehaviour;

    public Transform prefab;
    public GameObject particle;

    public Vector3 position;
    public Vector3 scale;

    public bool isPlayer;

    void Start()
    {
        // Without a TrackableBehaviour no handler is registered, so no model is ever spawned.
        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(
                this);
        }
        else
        {
            Debug.Log("No trackable behaviour found on " +
            gameObject.name);
        }
    }

    public void OnTrackableStateChanged(
        Vuforia.TrackableBehaviour.Status previousStatus,
        Vuforia.TrackableBehaviour.Status newStatus)
    {

        // DETECTED, TRACKED and EXTENDED_TRACKED all count as found; any other status counts as
        // lost.
        if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED ||
            newStatus == Vuforia.TrackableBehaviour.Status.TRACKED ||
            newStatus == Vuforia.TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            if (modelTransform != null)
            {
                Destroy(modelTransform.gameObject);
            }
        }
    }

    Transform modelTransform;
	/// <summary>
	/// Spawns an instance unless one is already out, so one sighting, whatever its found statuses,
	/// gives one model, which is destroyed on loss.
	/// </summary>
	public void OnTrackingFound()
    {
        // A missing prefab leaves this a no-op, and an existing model is kept rather than spawned
        // again.
        if (prefab != null && modelTransform == null)
        {
            // Both branches run the same steps.
            if (isPlayer)
            {
                // and make it a child of this object

                modelTransform = Instantiate<Transform>(prefab);
                // The local position, rotation and scale are set after parenting so they are
                // measured from the tracked target.
                modelTransform.parent = transform;
                modelTransform.localPosition = position;
                modelTransform.localRotation = Quaternion.identity;
                modelTransform.localScale = scale;

                // Searches from this object, so the renderers and colliders of the newly parented
                // model are enabled too.
                Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
                Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

                // Enable rendering:
                foreach (Renderer component in rendererComponents)
                {
                    component.enabled = true;
                }

                // Enable colliders:
                foreach (Collider component in colliderComponents)
                {
                    component.enabled = true;
                }

                // The spawned model shows with the renderers and colliders enabled above.
                modelTransform.gameObject.SetActive(true);
            }
            else if (!isPlayer)
            {
                modelTransform = Instantiate<Transform>(prefab);
                modelTransform.parent = transform;
                modelTransform.localPosition = position;
                modelTransform.localRotation = Quaternion.identity;
                modelTransform.localScale = scale;

                Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
                Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

                // Enable rendering:
                foreach (Renderer component in rendererComponents)
                {
                    component.enabled = true;
                }

                // Enable colliders:
                foreach (Collider component in colliderComponents)
                {
                    component.enabled = true;
                }

                modelTransform.gameObject.SetActive(true);
            }
		}

    }

    /// <summary>
    /// Does nothing when no model is out, so a tag set before the target is found is not kept.
    /// </summary>
    public void SetModelTransformTag(string tag)
    {
        if (modelTransform != null)
        {
            modelTransform.gameObject.tag = tag;
        }
    }
}
