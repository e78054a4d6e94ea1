/*
 * Runs the root-node sync against seeded data for each public entry point: all users of an
 * application across pages, members of given roles, and one acting user. Further tests cover the
 * filters on type, deletion, node kind and grant code, and the replacement of a row by a second
 * sync. xUnit builds a new instance for each test, so each test gets a fresh TestDb.
 */
using Xunit;

namespace GALREVAN.UserRootFileService.Tests
{
    public class UserRootNodeServiceTests
    {
        private readonly TestDb _db = new TestDb();

        /// <summary>
        /// Sorts the expected ids the same way Rows sorts stored ids, so the two lists compare
        /// equal.
        /// </summary>
        private static List<Guid> Sorted(params Guid[] ids) => ids.Order().ToList();

        [Fact]
        public async Task SyncAllUsersWritesARowPerUserAcrossPages()
        {
            // D2 padding makes the names sort in the order they were created. users[20], named
            // "user20", therefore comes last by name and falls on the final page.
            var users = Enumerable.Range(0, 21).Select(i => _db.User($"user{i:D2}")).ToList();
            var node = _db.Node();
            _db.Grant(node, users[20]);

            await _db.Run(s => s.SyncUserRootNodeAsync(_db.AppId));
            var emptyApp = Guid.NewGuid();
            // An application with no users must still finish and must write no rows.
            await _db.Run(s => s.SyncUserRootNodeAsync(emptyApp));

            var rows = _db.Rows();
            Assert.Equal(21, rows.Count);
            Assert.Equal(Sorted(node), rows[users[20].Id]);
            // A user with no grants still gets a row, but its list is empty.
            Assert.Empty(rows[users[0].Id]);
            Assert.Empty(_db.Rows(emptyApp));
        }

        [Fact]
        public async Task SyncByRolesWritesRowsOfTheRolesMembersThroughTheRolesAcl()
        {
            var member = _db.User("member");
            var outsider = _db.User("outsider");
            var editors = _db.Role("editors", member);
            _db.Role("viewers", outsider);
            var node = _db.Node();
            // The grant names the role by its id and code, so member reaches the node only through
            // the role.
            _db.Grant(node, editors.Id, editors.Code);

            await _db.Run(s => s.SyncUserRootNodeByRoleIdsAsync(_db.AppId, new List<Guid> { editors.Id }));

            var rows = _db.Rows();
            // Only the requested role's members get rows. outsider belongs only to viewers, so it
            // gets no row.
            Assert.Equal(new[] { member.Id }, rows.Keys);
            Assert.Equal(Sorted(node), rows[member.Id]);
        }

        [Fact]
        public async Task SyncOneUserWritesOnlyTheActorsRowWithTheTopmostReachableNodeOfEachBranch()
        {
            var actor = _db.User("actor");
            var top = _db.Node();
            var child = _db.Node(top);
            // below hangs under an extra node that the actor has no grant on, so below is the
            // highest node the actor can reach on that branch.
            var below = _db.Node(_db.Node());
            _db.Grant(top, actor);
            _db.Grant(child, actor);
            _db.Grant(below, actor);
            // A grant for another user on top must not give that user a row when only the actor is
            // synced.
            _db.Grant(top, _db.User("other"));

            await _db.Run(s => s.SyncUserRootNodeAsync(_db.AppId, TestDb.Actor(actor)));

            var rows = _db.Rows();
            Assert.Equal(new[] { actor.Id }, rows.Keys);
            // child is left out because its parent top is also reachable. Only top and below
            // remain as roots.
            Assert.Equal(Sorted(top, below), rows[actor.Id]);
        }

        [Fact]
        public async Task OnlyLiveNodesOfTheTypeThatTheUserOwnsOrReachesUnderItsOwnNameCount()
        {
            var user = _db.User("user");
            var granted = _db.Node(type: "doc");
            // owned has no grant at all; being the owner is enough for it to count.
            var owned = _db.Node(type: "doc", ownerId: user.Id.ToString());
            _db.Grant(granted, user);
            // Each of the following nodes breaks exactly one rule: a wrong type, deleted, node
            // kind "file-map", or a grant whose code is not the user's name.
            _db.Grant(_db.Node(type: "image"), user);
            _db.Grant(_db.Node(type: "doc", isDeleted: true), user);
            _db.Grant(_db.Node(type: "doc", nodeType: "file-map"), user);
            _db.Grant(_db.Node(type: "doc"), user.Id, "someone-else");

            await _db.Run(s => s.SyncUserRootNodeAsync(_db.AppId, "doc", TestDb.Actor(user)));

            Assert.Equal(Sorted(granted, owned), _db.Rows()[user.Id]);
        }

        [Fact]
        public async Task MoreThanAPageOfRootsAreAllKeptOnceAndASecondSyncReplacesTheRow()
        {
            var user = _db.User("user");
            // 25 granted top-level nodes are more than one page of roots, and none of them may be
            // lost.
            var nodes = Enumerable.Range(0, 25).Select(_ => _db.Node()).ToArray();
            foreach (var node in nodes)
            {
                _db.Grant(node, user);
            }

            await _db.Run(s => s.SyncUserRootNodeAsync(_db.AppId, TestDb.Actor(user)));
            // The second sync must replace the row rather than add to it, so each node still
            // appears exactly once.
            await _db.Run(s => s.SyncUserRootNodeAsync(_db.AppId, TestDb.Actor(user)));

            Assert.Equal(Sorted(nodes), _db.Rows()[user.Id]);
        }
    }
}
