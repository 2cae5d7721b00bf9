/*
 * Builds an outline tree for an XPS document: each Bookmark has a title, a Target giving a
 * location, and a list of child bookmarks. AddBookmark looks up a page by index in the owning
 * document, asks that page for a Target at the given coordinates and appends a new child.
 * Target.HashKey gives a page-and-point value equality, so two keys for the same page and point
 * compare and hash as equal.
 */
using System;
using Synetors.Documents.Reports.Graphics;
using System.Collections.Generic;

namespace Synetors.Documents.Reports.XPS
{
    internal class Bookmark : IBookmark
    {
        #region Private Members


        private XpsDocument _document;
        private string _title;
        private Target _target;
        private BookmarkCollection _content;

        #endregion // Private Members

        /// <summary>
        /// The root form: title and target stay null, and only children are added.
        /// </summary>
        public Bookmark(XpsDocument document)
        {
            _document = document;
            _content = new BookmarkCollection();
        }

        public Bookmark(XpsDocument document, string title, Target target)
            : this(document)
        {
            _title = title;
            _target = target;
        }

        #region IBookmark Members

        public BookmarkCollection Content
        {
            get { return _content; }
        }

        public Target Target
        {
            get { return _target; }
        }

        public string Title
        {
            get { return _title; }
        }

        #endregion

        #region IBookmark Members

        public IBookmark AddBookmark(int pageIndex, float x, float y, string title)
        {
            if (title == null)
                throw new ArgumentNullException("title");

            // pageIndex is used directly on the document's page list, so an index outside its
            // range fails here.
            XpsPage page = _document.Pages[pageIndex];
            // The child shares this bookmark's document, so grandchildren can be added to it the
            // same way.
            Bookmark bookmark = new Bookmark(_document, title, page.GetTarget(x, y));

            _content.Add(bookmark);

            return bookmark;
        }

        #endregion
    }

    internal class BookmarkCollection : List<Bookmark>
    {
    }

    /// <summary>
    /// A location on a page, carrying an index used in its resource name.
    /// </summary>
    internal class Target
    {
        #region Private Members

        private int _index;
        private float _x;
        private float _y;

        #endregion // Private Members

        public Target(int index, float x, float y)
        {
            _index = index;
            _x = x;
            _y = y;
        }

        public float X
        {
            get { return _x; }
        }

        public float Y
        {
            get { return _y; }
        }

        /// <summary>
        /// An index of 3 gives "Target3".
        /// </summary>
        public string ResourceName()
        {
            return "Target" + _index.ToString();
        }

        #region HashKey

        public class HashKey
        {
            #region Private Members
            
            private XpsPage _page;
            private float _x;
            private float _y;
            
            #endregion // Private Members

            public HashKey(XpsPage page, float x, float y)
            {
                if (page == null)
                    throw new ArgumentNullException("page");

                _page = page;
                _x = x;
                _y = y;
            }

            public XpsPage Page
            {
                get { return _page; }
            }

            public float X
            {
                get { return _x; }
            }

            public float Y
            {
                get { return _y; }
            }

            public override bool Equals(object key)
            {
                if (key == null)
                    return false;

                if (key == this)
                    return true;

                if (key is HashKey)
                {
                    HashKey hashKey = (HashKey)key;

                    // Keys are equal when their pages compare equal with == and both coordinates
                    // are exactly the same floats; no tolerance is applied.
                    if ((_page == hashKey.Page) && (_x == hashKey.X) && (_y == hashKey.Y))
                        return true;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // Equal keys have equal parts, so they hash alike. XOR can also make unequal keys
                // collide, and Equals then tells them apart.
                return _page.GetHashCode() ^ _x.GetHashCode() ^ _y.GetHashCode();
            }
        }

        #endregion // HashKey
    }
}
