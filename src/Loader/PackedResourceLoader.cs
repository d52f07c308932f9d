/*
 * Serves XML documents and bitmaps out of one packed .resources file. The constructor reads every
 * entry into a table keyed by lower-cased name. Both load methods turn a path into a key by
 * replacing backslashes with underscores and lower-casing it. Bitmaps are copied into a cache on
 * first request and the originals are dropped; Dispose releases what remains and closes the
 * reader.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Resources;
using System.Collections;

namespace daldenia.PSResourceLib.Loader {
    internal class PackedResourceLoader : IResourceLoader, IDisposable {
        ResourceReader resReader_;
        Dictionary<string, Bitmap> loadedImages_ = new Dictionary<string, Bitmap>();
        Dictionary<string, object> objTable_ = new Dictionary<string, object>();

        internal PackedResourceLoader( string resPath ) {
            resReader_ = new ResourceReader( resPath );
            IDictionaryEnumerator readerEnum = resReader_.GetEnumerator();
            while ( readerEnum.MoveNext() ) {
                // Lower-cased keys make lookups ignore case; two entries that differ only in case
                // make Add throw.
                string key = ( ( string )readerEnum.Key ).ToLower();
                object val = readerEnum.Value;
                objTable_.Add( key, val );
            }
        }

        #region IResourceLoader Members

        public void Dispose() {
            foreach ( object o in objTable_.Values ) {
                if ( o is Bitmap ) {
                    ( o as Bitmap ).Dispose();
                }
            }
            objTable_.Clear();
            loadedImages_.Clear();
            if ( resReader_ != null ) {
                resReader_.Close();
                resReader_ = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Example: Views\Main becomes views_main.xml. The stored value must be a string, and a
        /// name that was never stored throws KeyNotFoundException.
        /// </summary>
        public XmlDocument LoadResourceDocument( string name ) {
            if ( !name.ToLower().EndsWith( ".xml" ) ) {
                name = name + ".xml";
            }
                name = name.Replace( '\\', '_' ).ToLower();
                string xmlText = ( string )objTable_[name];
                XmlDocument doc = new XmlDocument();
                doc.LoadXml( xmlText );
                return doc;
        }
        /// <summary>
        /// No extension is added here. The first call copies the stored bitmap, disposes and
        /// removes the original, and caches the copy; later calls return that same instance. An
        /// unknown name throws KeyNotFoundException.
        /// </summary>
        public Bitmap LoadImage( string name ) {
            name = name.Replace( '\\', '_' ).ToLower();
            if ( !loadedImages_.ContainsKey( name ) ) {
                if ( objTable_.ContainsKey( name ) ) {
                    Bitmap img = ( Bitmap )objTable_[name];
                    loadedImages_.Add( name, new Bitmap( img ) );
                    img.Dispose();
                    objTable_.Remove( name );
                }
            }
            return loadedImages_[name];
        }
        #endregion
    }
}
