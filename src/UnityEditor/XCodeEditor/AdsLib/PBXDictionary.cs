/*
 * String-keyed dictionaries for Xcode project data. The untyped form holds raw values. The typed
 * form builds objects of one PBXObject subclass out of an untyped dictionary, filtering entries by
 * their "isa" value.
 */
using System;
using System.Collections.Generic;

namespace UnityEditor.XCodeEditor.AdsLib
{
    public class PBXDictionary : Dictionary<string, object>
    {
        public bool	internalNewlines;

        public PBXDictionary() : base()
        {
            this.internalNewlines = true;
        }
        
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a key that already exists. Entries copied
        /// before the clash stay in place.
        /// </summary>
        public void Append( PBXDictionary dictionary )
        {
            foreach( KeyValuePair<string, object> kvp in dictionary ) {
                Add( kvp.Key, kvp.Value);
            }
        }

        public void Append<T>( PBXDictionary<T> dictionary ) where T : PBXObject
        {
            foreach( KeyValuePair<string, T> kvp in dictionary ) {
                Add( kvp.Key, kvp.Value );
            }
        }
    }

    public class PBXDictionary<T> : Dictionary<string, T> where T : PBXObject
    {
        public PBXDictionary() : base()
        {
        }

        public PBXDictionary( PBXDictionary genericDictionary ) : base()
        {
            foreach( KeyValuePair<string, object> keypair in genericDictionary ) {
                // Every value must be a PBXDictionary with a string "isa" entry, otherwise a cast
                // throws. Only matching entries are kept: for T = PBXSourcesBuildPhase, only
                // entries whose isa is "PBXSourcesBuildPhase".
                if( ((string)((PBXDictionary)keypair.Value)["isa"]).CompareTo( typeof(T).Name ) == 0  )
                {
                    // T needs a public constructor taking (string, PBXDictionary), as the build
                    // phase classes have.
                    T entry = (T)Activator.CreateInstance( typeof(T), new object[] { keypair.Key, (PBXDictionary)keypair.Value } );
                    Add( keypair.Key, entry );
                }
            }
        }

        public void Add( T newObject )
        {
            // Keys the object by its own guid, so two objects with the same guid throw on the
            // second Add.
            Add( newObject.guid, newObject );
        }

        public void Append( PBXDictionary<T> dictionary )
        {
            foreach( KeyValuePair<string, T> kvp in dictionary ) {
                Add( kvp.Key, kvp.Value );
            }
        }
    }
}
