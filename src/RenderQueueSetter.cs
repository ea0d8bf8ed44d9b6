/*
 * Writes each group's queue value into the renderQueue of its listed materials when the component
 * wakes, then destroys the component so it does no further work.
 */
using UnityEngine;

public class RenderQueueSetter : MonoBehaviour
{
    public QueueGroup[] queueGroups;

    [System.Serializable]
    public class QueueGroup
    {
        public int queue;
        public Material[] materials;
    }

    static bool queuesSet = false;
    void Awake()
    {
        if (queuesSet)
        {
            Destroy(this);
            return;
        }
        
        for (int i = 0; i < queueGroups.Length; i++)
        {
            var g = queueGroups[i];

            for (int j = 0; j < g.materials.Length; j++)
            {
                // Null material slots are skipped, but a null group or a null materials array
                // would throw.
                if(g.materials[j] != null)
                    g.materials[j].renderQueue = g.queue;
            }
        }
        Destroy(this);
    }
}
