// Stand-in for the Vuforia card tracker, which cannot be had here: only the members that the game's
// scripts call. The host says what the camera sees of a card with TrackableBehaviour.SetStatus.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    /// <summary>
    /// One printed card that the camera may see.
    /// </summary>
    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NO_POSE, DETECTED, TRACKED, EXTENDED_TRACKED }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName { get; set; }
        public Status CurrentStatus { get; private set; }

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);

        // Tells the handlers when what the camera sees of the card changes.
        public void SetStatus(Status status)
        {
            Status previous = CurrentStatus;
            if (status == previous)
                return;
            CurrentStatus = status;
            foreach (ITrackableEventHandler handler in handlers.ToArray())
                handler.OnTrackableStateChanged(previous, status);
        }
    }

    /// <summary>
    /// The tracker on the camera: calls back once a frame.
    /// </summary>
    public class VuforiaBehaviour : MonoBehaviour
    {
        public static VuforiaBehaviour Instance;
        Action trackablesUpdated;

        void Awake() { Instance = this; }

        public void RegisterTrackablesUpdatedCallback(Action callback) => trackablesUpdated += callback;

        void Update() => trackablesUpdated?.Invoke();
    }
}
