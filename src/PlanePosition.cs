/*
 * Holds this object delta world units above its parent, with the parent's rotation.
 */
using UnityEngine;

public class PlanePosition : MonoBehaviour
{
		public float delta;
		
		/// <summary>
		/// Runs after Update, so this frame's parent movement is already applied.
		/// </summary>
		void LateUpdate ()
		{
				transform.position = new Vector3 (transform.parent.position.x, transform.parent.position.y + delta, 
				                                  transform.parent.position.z);
				transform.rotation = transform.parent.rotation;
		}
}
