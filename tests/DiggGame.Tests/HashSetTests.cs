/*
 * Checks the game's HashSet. Membership is by reference, not by Equals or hash code, enumeration
 * yields each member once, and a capacity of 0 or 12 is refused with ArgumentException.
 */
using Xunit;

namespace DiggGame.Tests
{
    public class HashSetTests
    {
        /// <summary>Equal to every other Key with the same hash, to show that only the reference counts.</summary>
        class Key
        {
            /// <summary>
            /// Every Key equals every other, so only a reference-based set can tell a, b and c
            /// apart.
            /// </summary>
            public override bool Equals(object obj) => obj is Key;
            public override int GetHashCode() => 7;
        }

        [Fact]
        public void MembershipIsByReferenceAndEachObjectIsAddedOnce()
        {
            // The three keys share hash 7 and compare equal. If membership went by Equals, b would
            // be refused and c would count as a member.
            var set = new HashSet<Key>(4);
            Key a = new Key(), b = new Key(), c = new Key();
            Assert.True(set.Add(a));
            Assert.True(set.Add(b));
            Assert.False(set.Add(a));
            Assert.True(set.Member(b));
            Assert.False(set.Member(c));
            Assert.Equal(new[] { a, b }, set);
            set.Clear();
            Assert.Empty(set);
        }

        [Fact]
        public void EnumerationYieldsEachMemberOnceAcrossBuckets()
        {
            // Twenty members go into a set of capacity 2. Comparing as sets and counting 20 shows
            // that none is lost or repeated.
            var set = new HashSet<object>(2);
            var members = Enumerable.Range(0, 20).Select(_ => new object()).ToList();
            members.ForEach(m => set.Add(m));
            Assert.Equal(members.ToHashSet(), set.ToHashSet());
            Assert.Equal(20, set.Count());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(12)]
        public void ACapacityThatIsNotAPowerOfTwoIsRefused(int capacity)
        {
            Assert.Throws<ArgumentException>(() => new HashSet<object>(capacity));
        }
    }
}
