using System;
using System.Collections;

namespace TorveLin.IO
{
    /// <summary>
    /// Represents a collection of packets.
    /// </summary>
    public class PacketCollection : IList
    {
        #region Static Fields

        /// <summary>
        /// Represents an empty collection.
        /// </summary>
        /// <remarks>This field is read-only.</remarks>
        public static readonly PacketCollection Empty = new PacketCollection( 0 );
        
        #endregion
        
        #region Member Fields

        /// <summary>
        /// The <see cref="ArrayList"/> used to contain the items in this collection.
        /// </summary>
        private ArrayList pItems;
        
        #endregion
        
        #region Constructors/Destructor
        
        /// <summary>
        /// Initializes a new, empty <see cref="PacketCollection"/> instance.
        /// </summary>
        public PacketCollection()
        {
            pItems = new ArrayList();
        }

        /// <summary>
        /// Initializes a new, empty <see cref="PacketCollection"/> instance with
        /// the specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial size of the collection.</param>
        public PacketCollection( int capacity )
        {
            pItems = new ArrayList( capacity );
        }
        
        /// <summary>
        /// Initializes a new <see cref="PacketCollection"/> instance containing
        /// the specified collection.
        /// </summary>
        /// <param name="collection">The contents of the new collection.</param>
        internal PacketCollection( PacketCollection collection )
        {
            // The wrapper shares the list of collection, so later changes to collection are seen
            // here, and a null collection throws.
            pItems = ArrayList.Synchronized( collection.pItems );
        }

        #endregion
        
        #region Static Methods
        
        /// <summary>
        /// Creates a thread-safe packet collection.
        /// </summary>
        /// <param name="collection">The collection to make thread-safe.</param>
        /// <returns>A new collection that is thread-safe.</returns>
        /// <remarks>
        /// This method returns a thread-safe synchronized wrapper around the 
        /// specified collection.  All accesses to the returned instance are 
        /// atomic and thread-safe.
        /// </remarks>
        public static PacketCollection Synchronized( PacketCollection collection )
        {
            // The wrapper shares the collection's list. The collection itself is not made
            // synchronized.
            return new PacketCollection( collection );
        }
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the specified <see cref="Packet"/> to the end of the 
        /// <see cref="PacketCollection"/>.
        /// </summary>
        /// <param name="packet">The <see cref="Packet"/> to add.</param>
        /// <returns>The index of the item added to the list.</returns>
        public int Add( Packet packet )
        {
            // A null packet is accepted. The return value is the index the packet received.
            return pItems.Add( packet );
        }
        
        /// <summary>
        /// Gets a value indicating whether this collection is read-only.
        /// </summary>
        /// <value>
        /// Always <see langword="false"/>.
        /// </value>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }
        
        /// <summary>
        /// Gets or sets the item at the specified index.
        /// </summary>
        /// <param name="index">The index of item to get or set.</param>
        /// <value>The item to assign to the specifed index.</value>
        /// <returns>The value of the item at the specified index.</returns>
        public Packet this[int index]
        {
            get
            {
                return (Packet)this.pItems[index];
            }
            set
            {
                // Only the setter takes the lock; the getter reads without it.
                lock( pItems.SyncRoot )
                {
                    this.pItems[index] = value;
                }
            }
        }
        
        /// <summary>
        /// For an instance made by Synchronized, this is the lock shared by all operations of the
        /// wrapped list.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return pItems.SyncRoot;
            }
        }
        
        /// <summary>
        /// Removes an item from the <see cref="PacketCollection"/> at the
        /// specified index.
        /// </summary>
        /// <param name="index">The index of the item to remove.</param>
        public void RemoveAt( int index )
        {
            pItems.RemoveAt( index );
        }
        
        /// <summary>
        /// Inserts an item into the <see cref="PacketCollection"/> at the
        /// specified index.
        /// </summary>
        /// <param name="index">The index at which to insert the item.</param>
        /// <param name="value">The item to insert into the collection.</param>
        public void Insert( int index, Packet value )
        {
            pItems.Insert( index, value );
        }
        
        /// <summary>
        /// Removes only the first item equal to value. If there is no match, nothing happens.
        /// </summary>
        public void Remove( Packet value )
        {
            pItems.Remove( value );
        }

        public bool Contains( Packet value )
        {
            return pItems.Contains( value );
        }

        public void Clear()
        {
            pItems.Clear();
        }

        /// <summary>
        /// Returns -1 when value is not present.
        /// </summary>
        public int IndexOf( Packet value )
        {
            return pItems.IndexOf( value );
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }
        
        public int Count
        {
            get
            {
                return pItems.Count;
            }
        }
        
        public void CopyTo( Array array, int index )
        {
            pItems.CopyTo( array, index );
        }
        
        #endregion
        
        #region IList Implementation

        bool IList.IsReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }
        
        /// <summary>
        /// A non-Packet value throws InvalidCastException; null passes the cast.
        /// </summary>
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (Packet)value;
            }
        }
        
        void IList.RemoveAt( int index )
        {
            RemoveAt( index );
        }
        
        void IList.Insert( int index, object value )
        {
            Insert( index, (Packet)value );
        }

        void IList.Remove( object value )
        {
            Remove( (Packet)value );
        }
        
        bool IList.Contains( object value )
        {
            return Contains( (Packet)value );
        }

        void IList.Clear()
        {
            Clear();
        }
        
        int IList.IndexOf( object value )
        {
            return IndexOf( (Packet)value );
        }
        
        /// <summary>
        /// Same cast rule as the indexer: anything but a Packet or null throws.
        /// </summary>
        int IList.Add( object value )
        {
            return Add( (Packet)value );
        }

        bool IList.IsFixedSize
        {
            get
            {
                return IsFixedSize;
            }
        }
        
        #endregion
        
        #region ICollection Implementation

        bool ICollection.IsSynchronized
        {
            get
            {
                return pItems.IsSynchronized;
            }
        }
        
        int ICollection.Count
        {
            get
            {
                return Count;
            }
        }
        
        void ICollection.CopyTo( Array array, int index )
        {
            CopyTo( array, index );
        }

        object ICollection.SyncRoot
        {
            get
            {
                return SyncRoot;
            }
        }

        #endregion

        #region IEnumerable Implementation
        
        /// <summary>
        /// Creates an object that can iterate through the collection.
        /// </summary>
        /// <value>
        /// An <see cref="IEnumerator"/> for the <see cref="PacketCollection"/>.
        /// </value>
        public IEnumerator GetEnumerator()
        {
            // Changing the collection during enumeration makes the next MoveNext throw
            // InvalidOperationException.
            return pItems.GetEnumerator();
        }

        #endregion
    }
}
