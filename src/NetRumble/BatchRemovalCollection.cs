/*
 * A List that defers removals: queued items stay in the list until ApplyPendingRemovals removes
 * them in one pass, so callers can queue while iterating.
 */
using System.Collections.Generic;

namespace NetRumble
{
        public class BatchRemovalCollection<T> : List<T>
        {
            private List<T> pendingRemovals;

            public BatchRemovalCollection()
            {
                pendingRemovals = new List<T>();
            }

            public void QueuePendingRemoval(T item)
            {
                pendingRemovals.Add(item);
            }


            public void ApplyPendingRemovals()
            {

                for (int i = 0; i < pendingRemovals.Count; i++)
                {
                    // Each queued entry removes one first match; absent items are skipped.
                    Remove(pendingRemovals[i]);
                }

                pendingRemovals.Clear();
            }
        }
    


}
