/*
 * Turns Unity animation events into EventData records and raises them through onDragonBoneEvent.
 * The event's string parameter is split on '$' into event name, string parameter and sound, and
 * its int and float parameters are copied across unchanged.
 */
using System;
using UnityEngine;

namespace Bone2D
{
    [Serializable]
    public class EventData
    {
        public string eventName;
        public string stringParam;
        public int intParam;
        public float floatParam;
        public string sound;
    }

    [DisallowMultipleComponent]
    public class AnimEvent : MonoBehaviour
    {
        public event Action<EventData> onDragonBoneEvent;

        public void OnAnimEvent(AnimationEvent evt)
        {
            // No EventData is built when no handler is subscribed.
            if (onDragonBoneEvent != null)
            {
                EventData data = new EventData();

                // A null or empty string parameter leaves eventName, stringParam and sound all
                // null.
                if (!string.IsNullOrEmpty(evt.stringParameter) && evt.stringParameter.Length > 0)
                {
                    // Example: "hit$heavy$boom" gives eventName "hit", stringParam "heavy" and
                    // sound "boom"; "hit" alone leaves the other two null.
                    string[] values = evt.stringParameter.Split('$');
                    data.eventName = values[0];
                    if ((values.Length > 1) && !string.IsNullOrEmpty(values[1]))
                    {
                        data.stringParam = values[1];
                    }

                    if ((values.Length > 2) && !string.IsNullOrEmpty(values[2]))
                    {
                        data.sound = values[2];
                    }
                }
                data.intParam = evt.intParameter;
                data.floatParam = evt.floatParameter;

                onDragonBoneEvent(data);
            }
        }
    }
}
