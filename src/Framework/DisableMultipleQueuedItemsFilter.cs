using Hangfire.Client;
using Hangfire.Common;
using Hangfire.Server;

namespace GALREVAN.Framework.Hangfire
{
    /// <summary>
    /// Cancels the creation of a background job while a job for the same method and arguments is
    /// still queued. The mark is kept in Hangfire's storage and removed when that job starts.
    /// </summary>
    public class DisableMultipleQueuedItemsFilter : JobFilterAttribute, IClientFilter, IServerFilter
    {
        private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(10);

        public void OnCreating(CreatingContext context)
        {
            var key = GetKey(context.Job);
            using (context.Connection.AcquireDistributedLock(key, LockTimeout))
            {
                if (context.Connection.GetAllEntriesFromHash(key) != null)
                {
                    context.Canceled = true;
                    return;
                }
                context.Connection.SetRangeInHash(key, new Dictionary<string, string> { ["Queued"] = DateTime.UtcNow.ToString("O") });
            }
        }

        public void OnCreated(CreatedContext context)
        {
        }

        public void OnPerforming(PerformingContext context)
        {
            var key = GetKey(context.BackgroundJob.Job);
            using (context.Connection.AcquireDistributedLock(key, LockTimeout))
            using (var transaction = context.Connection.CreateWriteTransaction())
            {
                transaction.RemoveHash(key);
                transaction.Commit();
            }
        }

        public void OnPerformed(PerformedContext context)
        {
        }

        private static string GetKey(Job job)
        {
            return $"queued-job:{job.Type.FullName}.{job.Method}:{SerializationHelper.Serialize(job.Args)}";
        }
    }
}
