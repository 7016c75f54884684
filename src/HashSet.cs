/*
 * Keeps a set of distinct object references in a fixed array of buckets, each a singly linked
 * chain of Link nodes. Add and Member pick bucket hashCode & (length - 1), which relies on a
 * power-of-two length; nothing resizes, so chains only grow. The enumerator walks buckets in index
 * order and each chain front to back.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DiggGame
{
    public class HashSet<T> : IEnumerable<T>, IEnumerable
        where T : class
    {
        Link[] hashArray;

        private class Link
        {
            internal int hash;
            internal T t;
            internal Link next;
        }

        public HashSet()
            : this(256)
        {
        }

        public HashSet(int cap)
        {
            // must be a power of 2
            if (cap <= 0 || ((cap & (cap - 1)) != 0))
                throw new ArgumentException("Capacity must be a power of two");
            hashArray = new Link[cap];
        }

        public void Clear()
        {
            // Always 256 slots, whatever capacity the constructor was given.
            hashArray = new Link[256];
        }

        public bool Member(T t)
        {
            int k = t.GetHashCode();
            // With 256 buckets a hash of 1000 lands in 1000 & 255 = 232; negative hashes also mask
            // into range.
            int index = k & (hashArray.Length - 1);
            Link l;
            for (l = hashArray[index]; l != null; l = l.next)
            {
                // T is a class, so == compares references, and the stored hash is checked first.
                if (l.hash == k && l.t == t)
                    return true;
            }
            return false;
        }

        public bool Add(T t)
        {
            int k = t.GetHashCode();
            int index = k & (hashArray.Length - 1);
            return MaybeInsert(ref (hashArray[index]), k, t);
        }

        /// <summary>
        /// Writes the new node through the ref into the empty bucket slot or into the last node's
        /// next field; false means the reference was already present.
        /// </summary>
        private static bool MaybeInsert(ref Link l, int hc, T t)
        {
            if (l == null)	// at end and not found, so insert
            {
                l = new Link();
                l.hash = hc;
                l.t = t;
                return true;
            }
            if (l.hash == hc && l.t == t) // found, return false
                return false;
            return MaybeInsert(ref (l.next), hc, t);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ValueEnumerator(hashArray);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ValueEnumerator(hashArray);
        }

        private struct ValueEnumerator : IEnumerator<T>
        {
            private Link[] ar;
            private int n;
            private Link l;

            internal ValueEnumerator(Link[] a)
            {
                ar = a;
                n = 0;
                l = null;
            }

            public T Current
            {
                get
                {
                    return l.t;
                }
            }

            public void Dispose() { }

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get
                {
                    return l.t;
                }
            }

            public bool MoveNext()
            {
                if (l != null)
                    l = l.next;
                // n is always the next bucket not yet read, so a chain that ends resumes the scan
                // there.
                while (l == null && n < ar.Length) // need this when l==null, i.e. on first call of current and at end of a sublist
                {
                    l = ar[n];
                    n++;
                }
                return l != null;
            }

            public void Reset()
            {
                l = null;
                n = 0;
            }

            #endregion

        }
    }
}
