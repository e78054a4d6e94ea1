/*
 * Checks that enqueuing the same sync for the same application twice is refused while the first
 * job is still waiting. It also checks that the same sync is accepted again once a server has
 * picked up the waiting job. A null job id means creation was cancelled.
 */
using Hangfire;
using Hangfire.InMemory;
using GALREVAN.UserRootFileService.Business;
using Xunit;

namespace GALREVAN.UserRootFileService.Tests
{
    public class DisableMultipleQueuedItemsFilterTests
    {
        [Fact]
        public void AJobAlreadyQueuedIsNotCreatedAgain()
        {
            var client = new BackgroundJobClient(new InMemoryStorage());
            var applicationId = Guid.NewGuid();
            var otherApplicationId = Guid.NewGuid();

            // The arguments are part of the key, so the third call for a different application is
            // accepted even though the second call was refused.
            Assert.NotNull(client.Enqueue<UserRootNodeService>(x => x.SyncUserRootNodeAsync(applicationId)));
            Assert.Null(client.Enqueue<UserRootNodeService>(x => x.SyncUserRootNodeAsync(applicationId)));
            Assert.NotNull(client.Enqueue<UserRootNodeService>(x => x.SyncUserRootNodeAsync(otherApplicationId)));
        }

        [Fact]
        public void AJobMayBeQueuedAgainOnceTheQueuedOneStarts()
        {
            var storage = new InMemoryStorage();
            var client = new BackgroundJobClient(storage);
            var applicationId = Guid.NewGuid();
            client.Enqueue<UserRootNodeService>(x => x.SyncUserRootNodeAsync(applicationId));

            string? again = null;
            // The running server takes the waiting job off the queue. Until then, each attempt to
            // enqueue again is refused.
            using (new BackgroundJobServer(storage))
            {
                // The loop retries at most 100 times, 100 ms apart, so it gives up after about 10
                // seconds.
                for (var i = 0; i < 100 && again == null; i++)
                {
                    Thread.Sleep(100);
                    again = client.Enqueue<UserRootNodeService>(x => x.SyncUserRootNodeAsync(applicationId));
                }
            }
            Assert.NotNull(again);
        }
    }
}
