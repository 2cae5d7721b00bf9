/*
 * Loads a shapefile and its companion database from two URIs and exposes the parsed records as a
 * read-through list that raises collection-change notifications. Setting either source property
 * goes through PropertyUpdated, which starts ImportAsync once both URIs are non-null.
 * MultiUriProcessor fetches both resources and hands back binary readers. The completion callback
 * reads the header into WorldRect and then appends one ShapefileRecord per shape to Records.
 * Records' CollectionChanged is re-raised as this object's CollectionChanged, so listeners see
 * each record as it is appended, and ImportCompleted is raised at the end with any download error.
 */
using System;
using System.Windows;
using System.IO;
using System.ComponentModel;

namespace Synetors.Controls.Maps
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    /// <summary>
    /// Represents a file containing the geometry for an area in
    /// a <see cref="GeographicMap"/> control.
    /// </summary>
    public class ShapefileConverter : DependencyObjectNotifier, IList<ShapefileRecord>, INotifyCollectionChanged
    {
        #region Properties

        #region WorldRect

        private const string WorldRectPropertyName = "WorldRect";

        /// <summary>
        /// Backing field for WorldRect, filled only from the header bounds during import.
        /// </summary>
        private Rect _worldRect;
        
        public Rect WorldRect
        {
            get
            {
                return this._worldRect;
            }
            // The inequality check means PropertyUpdated, and so PropertyChanged, fires only when
            // the bounds really change. A re-import that yields the same bounds stays silent.
            // WorldRectPropertyName matches no switch case there, so it only raises the
            // notification.
            private set
            {
                if (this._worldRect != value)
                {
                    Rect oldValue = this._worldRect;
                    this._worldRect = value;
                    this.PropertyUpdated(WorldRectPropertyName, oldValue, this._worldRect);
                }
            }
        }
        #endregion

        #region ShapefileSource

        private const string ShapefileSourcePropertyName = "ShapefileSource";

        /// <summary>
        /// Identifies the <see cref="ShapefileSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShapefileSourceProperty = DependencyProperty.Register(
            ShapefileSourcePropertyName,
            typeof(Uri),
            typeof(ShapefileConverter),
            new PropertyMetadata(
                null,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    (sender as ShapefileConverter).PropertyUpdated(ShapefileSourcePropertyName, e.OldValue, e.NewValue);
                }));

        public Uri ShapefileSource
        {
            get
            {
                return this.GetValue(ShapefileSourceProperty) as Uri;
            }
            set
            {
                this.SetValue(ShapefileSourceProperty, value);
            }
        }

        #endregion

        #region DatabaseSource

        private const string DatabaseSourcePropertyName = "DatabaseSource";

        /// <summary>
        /// Identifies the <see cref="DatabaseSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DatabaseSourceProperty = DependencyProperty.Register(
            DatabaseSourcePropertyName,
            typeof(Uri),
            typeof(ShapefileConverter),
            new PropertyMetadata(
                null,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {
                    (sender as ShapefileConverter).PropertyUpdated(DatabaseSourcePropertyName, e.OldValue, e.NewValue);
                }));

        public Uri DatabaseSource
        {
            get
            {
                return this.GetValue(DatabaseSourceProperty) as Uri;
            }
            set
            {
                this.SetValue(DatabaseSourceProperty, value);
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Shared change handler for all three properties. For example, setting ShapefileSource
        /// alone only notifies; setting DatabaseSource afterwards starts the import. Any later
        /// change to either source while the other is non-null starts another import.
        /// </summary>
        private void PropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case ShapefileSourcePropertyName:
                case DatabaseSourcePropertyName:
                    if (this.ShapefileSource != null && this.DatabaseSource != null)
					{
						this.ImportAsync();
					}
                    break;
            }
            this.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Event raised when reading of the data is finished.
        /// </summary>
        public event AsyncCompletedEventHandler ImportCompleted;
        /// <summary>
        /// Raises ImportCompleted with this converter as sender, and does nothing when no handler
        /// is attached.
        /// </summary>
        private void OnImportCompleted(AsyncCompletedEventArgs e)
        {
            if (this.ImportCompleted != null)
            {
                this.ImportCompleted(this, e);
            }
        }

        private void ImportAsync()
        {
			Uri shapefileSource = this.ShapefileSource;
			Uri databaseSource = this.DatabaseSource;
			// Both URIs go to a single processor so that one completion event delivers the readers
			// for both.
			MultiUriProcessor processor = new MultiUriProcessor(new Uri[]{shapefileSource, databaseSource});
			processor.GetBinaryReadersCompleted += delegate(object sender, MultiUriProcessor.GetBinaryReadersCompletedEventArgs e)
            {
                // A failed download is reported, with nothing read.
                if (e.Error != null)
                {
                    this.OnImportCompleted(new AsyncCompletedEventArgs(e.Error, false, null));
                    return;
                }

                BinaryReader shapefileReader = null;
                BinaryReader databaseReader = null;
                
                // Readers are matched against the property values as they stood when the download
                // was started.
                foreach (Uri uri in e.Result.Keys)
                {
                    // The two checks are independent, so a URI equal to both sources assigns the
                    // same reader to both variables.
                    if (uri == shapefileSource)
					{
						shapefileReader = e.Result[uri];
					}

                    if (uri == databaseSource)
					{
						databaseReader = e.Result[uri];
					}
                }

                // The using block disposes the reader obtained from the download when reading
                // ends, even if the variable is pointed at a memory-backed reader below.
                using (BinaryReader fileReader = shapefileReader)
                {
                    // The record loop needs the stream's Position and Length. A stream that cannot
                    // seek may not provide them, so its whole content is first copied into a
                    // MemoryStream.
                    if (!shapefileReader.BaseStream.CanSeek)
                    {
                        MemoryStream memStream = new MemoryStream();

                        byte[] buffer = new byte[512];
                        // ret starts at 1 only so the loop is entered. Read returns 0 at end of
                        // stream, which writes nothing and ends the loop. For example, 1200 bytes
                        // are read as 512, 512, 176 and then 0.
                        int ret = 1;
                        while (ret > 0)
                        {
                            ret = shapefileReader.Read(buffer, 0, buffer.Length);
                            memStream.Write(buffer, 0, ret);
                        }
                        // Rewinds the copy so that the header is read from the first byte.
                        memStream.Seek(0, SeekOrigin.Begin);

                        shapefileReader = new BinaryReader(memStream);
                    }

                    // Reading the header advances the stream to the first record, and the database
                    // reader is passed along with the shapefile reader. The header bounds become
                    // WorldRect before any record is added.
                    ShapeFileUtil.Header header = ShapeFileUtil.ReadHeader(shapefileReader, databaseReader);
                    this.WorldRect = header.Bounds;
                    
                    // Each ReadShape call advances the stream. The loop stops once the position
                    // reaches the length, which is read again after every record.
                    long pos = shapefileReader.BaseStream.Position;
                    long length = shapefileReader.BaseStream.Length;                    
                    while (pos < length)
                    {
                        ShapefileRecord record = ShapeFileUtil.ReadShape(header, shapefileReader, databaseReader);
                        // Each Add raises CollectionChanged through the handler wired in the
                        // constructor, so listeners can draw shapes while the import is still
                        // running.
                        this.Records.Add(record);
                        pos = shapefileReader.BaseStream.Position;
                        length = shapefileReader.BaseStream.Length;
                    }
                    
                    if (!shapefileReader.BaseStream.CanSeek)
                    {
                        shapefileReader.Close();
                    }
                }

                // The database reader is released here, separately from the using block, and only
                // when the download produced one.
                if (databaseReader != null)
                {
                    databaseReader.Close();
                    databaseReader.Dispose();
                }
                
                // Reports no error and no cancellation once reading finished without throwing.
                this.OnImportCompleted(new AsyncCompletedEventArgs(null, false, null));
            };
            
            processor.GetBinaryReadersAsync();
        }
        #endregion

        #region Implementation of IList<ShapefileGeometry>
        /// <summary>
        /// Backing store for every list member; it is created once in the constructor and never
        /// replaced.
        /// </summary>
        private ObservableCollection<ShapefileRecord> Records
        {
            get;
            set;
        }

        public ShapefileConverter()
        {
            this.Records = new ObservableCollection<ShapefileRecord>();
            // Forwards every change in Records with this converter as the sender, so callers
            // observe the converter rather than the inner collection.
            this.Records.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e)
            {
                if (this.CollectionChanged != null)
                {
                    this.CollectionChanged(this, e);
                }
            };
        }
        #endregion
        
        #region CollectionChanged

        /// <summary>
        /// This event is raised when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion
        
        #region IList<ShapefileGeometry>
        int IList<ShapefileRecord>.IndexOf(ShapefileRecord item)
        {
            return this.Records.IndexOf(item);
        }

        void IList<ShapefileRecord>.Insert(int index, ShapefileRecord item)
        {
            this.Records.Insert(index, item);
        }

        void IList<ShapefileRecord>.RemoveAt(int index)
        {
            this.Records.RemoveAt(index);
        }

        /// <summary>
        /// Delegates to the public indexer. That indexer's setter is private, so writing by index
        /// works only through the IList interface.
        /// </summary>
        ShapefileRecord IList<ShapefileRecord>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }

        public ShapefileRecord this[int index]
        {
            get
            {
                return this.Records[index];
            }
            private set
            {
                this.Records[index] = value;
            }
        }
        #endregion

        #region ICollection<ShapefileGeometry>
        void ICollection<ShapefileRecord>.Add(ShapefileRecord item)
        {
            this.Records.Add(item);
        }
        
        void ICollection<ShapefileRecord>.Clear()
        {
            this.Records.Clear();
        }
        
        bool ICollection<ShapefileRecord>.Contains(ShapefileRecord item)
        {
            return this.Records.Contains(item);
        }

        void ICollection<ShapefileRecord>.CopyTo(ShapefileRecord[] array, int arrayIndex)
        {
            this.Records.CopyTo(array, arrayIndex);
        }

        int ICollection<ShapefileRecord>.Count
        {
            get
            {
                return this.Records.Count;
            }
        }

        bool ICollection<ShapefileRecord>.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        bool ICollection<ShapefileRecord>.Remove(ShapefileRecord item)
        {
            return this.Records.Remove(item);
        }
        #endregion
        
        #region IEnumerable<ShapefileGeometry>
        /// <summary>
        /// Shared by both explicit GetEnumerator implementations, so generic and non-generic
        /// enumeration walk Records in the same order.
        /// </summary>
        private IEnumerator<ShapefileRecord> GetEnumerator()
        {
            return this.Records.GetEnumerator();
        }
        
        IEnumerator<ShapefileRecord> IEnumerable<ShapefileRecord>.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
        
        #region IEnumerable
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
