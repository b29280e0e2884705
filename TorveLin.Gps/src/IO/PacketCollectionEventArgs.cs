/*
 * Carries a PacketCollection to event handlers. The collection is stored by reference, so later
 * changes to it show through the property.
 */
using System;

namespace TorveLin.IO
{
    public class PacketCollectionEventArgs : EventArgs
    {
        /// <summary>
        /// Shared instance around PacketCollection.Empty, which is itself a writable collection.
        /// </summary>
        public static readonly PacketCollectionEventArgs Empty = new PacketCollectionEventArgs( PacketCollection.Empty ); 
        
        #region Member Variables
        
        private PacketCollection oPacketCollection;
        
        #endregion
        
        #region Constructors and Destructor
        
        public PacketCollectionEventArgs( PacketCollection packetCollection )
        {
            oPacketCollection = packetCollection;
        }

        #endregion
        
        #region Public Properties

        public PacketCollection PacketCollection
        {
            get
            {
                return oPacketCollection;
            }
        }
        
        #endregion
    }
}
