/*
 * Exposes one shared list of IdentityApi records as an IList<IdentityApi>. Every member forwards
 * to the internal Identities list, cast to the matching collection interface, so range checks and
 * exceptions are those of List<T>. Instance() builds the shared object on its first call, while
 * the public constructor can still make separate objects, each with its own empty list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LicensingManagerService
{
    class ManagerApiAuthorizationService : IList<IdentityApi>
    {
        /// <summary>
        /// Stays null until Instance() is first called, then holds the one object that call
        /// created.
        /// </summary>
        static ManagerApiAuthorizationService _Instance;
        /// <summary>
        /// Backing store for all list operations; duplicates and null entries are kept as
        /// List&lt;T&gt; allows.
        /// </summary>
        protected List<IdentityApi> Identities = new List<IdentityApi>();



        public ManagerApiAuthorizationService()
        {
        }

        /// <summary>
        /// The first call creates the object; every later call returns that same object with
        /// whatever identities were added to it.
        /// </summary>
        public static ManagerApiAuthorizationService Instance()
        {
            if (_Instance == null)
            {
                _Instance = new ManagerApiAuthorizationService();

            }

            return _Instance;
        }

        /// <summary>
        /// An index outside 0..Count-1 throws ArgumentOutOfRangeException from the underlying list.
        /// </summary>
        public IdentityApi this[int index]
        {
            get
            {
                return ((IList<IdentityApi>)Identities)[index];
            }
            set
            {
                ((IList<IdentityApi>)Identities)[index] = value;
            }
        }

        public int Count => ((ICollection<IdentityApi>)Identities).Count;

        /// <summary>
        /// Always false, so callers may add, insert and remove freely.
        /// </summary>
        public bool IsReadOnly => false;

        public void Add(IdentityApi item)
        {
            ((ICollection<IdentityApi>)Identities).Add(item);
        }

        public void Clear()
        {
            ((ICollection<IdentityApi>)Identities).Clear();
        }

        /// <summary>
        /// IdentityApi does not override Equals, so Contains, IndexOf and Remove match by
        /// reference, not by field values.
        /// </summary>
        public bool Contains(IdentityApi item)
        {
            return ((ICollection<IdentityApi>)Identities).Contains(item);
        }

        public void CopyTo(IdentityApi[] array, int arrayIndex)
        {
            ((ICollection<IdentityApi>)Identities).CopyTo(array, arrayIndex);
        }

        public IEnumerator<IdentityApi> GetEnumerator()
        {
            return ((IEnumerable<IdentityApi>)Identities).GetEnumerator();
        }

        public int IndexOf(IdentityApi item)
        {
            return ((IList<IdentityApi>)Identities).IndexOf(item);
        }

        public void Insert(int index, IdentityApi item)
        {
            ((IList<IdentityApi>)Identities).Insert(index, item);
        }

        /// <summary>
        /// Removes only the first matching reference and returns false when none is found.
        /// </summary>
        public bool Remove(IdentityApi item)
        {
            return ((ICollection<IdentityApi>)Identities).Remove(item);
        }

        public void RemoveAt(int index)
        {
            ((IList<IdentityApi>)Identities).RemoveAt(index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<IdentityApi>)Identities).GetEnumerator();
        }
    }
}
