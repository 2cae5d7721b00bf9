/*
 * Writes PDF direct values as their text forms through a Writer: integers, reals, names,
 * references, arrays and dictionaries. Arrays and dictionaries hold other atoms and write them in
 * turn, so a nested value comes out in one recursive pass. Dictionary keys are Names compared by
 * their text, so adding the same key twice replaces the first entry.
 */
using System.Collections.Generic;
using System.Globalization;


namespace Synetors.Documents.Reports.PDF.Atoms
{
    /// <summary>
    /// A direct PDF value (PDF 1.7, 7.3), written in its text form.
    /// </summary>
    internal abstract class Atom
    {
        internal abstract void Write(Writer writer);
    }

    internal class Integer : Atom
    {
        public Integer(int value)
        {
            this.Value = value;
        }

        public int Value { get; private set; }

        /// <summary>
        /// The invariant culture keeps locale digit grouping and signs out of the number.
        /// </summary>
        internal override void Write(Writer writer)
        {
            writer.Write(this.Value.ToString(CultureInfo.InvariantCulture));
        }
    }

    internal class Real : Atom
    {
        public Real(float value)
        {
            this.Value = value;
        }

        public float Value { get; private set; }

        /// <summary>
        /// Rounds to three decimals and drops trailing zeros, so 2.0 is written "2" and 0.12345 is
        /// written "0.123".
        /// </summary>
        internal override void Write(Writer writer)
        {
            writer.Write(System.Math.Round(this.Value, 3).ToString("0.###", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// A name: characters outside the regular printable set are written as #xx.
    /// </summary>
    internal class Name : Atom
    {
        public Name(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }

        internal override void Write(Writer writer)
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder("/");
            // Works on the UTF-8 bytes, so a character outside ASCII becomes several #xx escapes,
            // one per byte.
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(this.Value))
            {
                // Whitespace, controls, bytes above 0x7E, the delimiters and '#' itself are
                // escaped; for example "A B" is written "/A#20B".
                if (b < 0x21 || b > 0x7E || "()<>[]{}/%#".IndexOf((char)b) >= 0)
                {
                    text.Append('#').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
                else
                {
                    text.Append((char)b);
                }
            }
            writer.Write(text.ToString());
        }

        /// <summary>
        /// Names with the same text are equal, which Dictionary.Add relies on to find and replace a
        /// key.
        /// </summary>
        public override bool Equals(object obj)
        {
            Name other = obj as Name;
            return other != null && other.Value == this.Value;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }
    }

    /// <summary>
    /// A reference to an indirect object, "number 0 R"; the object must be in a document by the time
    /// it is written.
    /// </summary>
    internal class Reference : Atom
    {
        public Reference(Object target)
        {
            this.Target = target;
        }

        public Object Target { get; private set; }

        /// <summary>
        /// The number is read when the reference is written, not when it is made, so it picks up
        /// the number Document.Add gives the target later.
        /// </summary>
        internal override void Write(Writer writer)
        {
            writer.Write(this.Target.Number.ToString(CultureInfo.InvariantCulture) + " 0 R");
        }
    }

    internal class Array : Atom
    {
        private readonly List<Atom> _items = new List<Atom>();

        public List<Atom> Items
        {
            get { return this._items; }
        }

        public void Add(Atom item)
        {
            this._items.Add(item);
        }

        /// <summary>
        /// Items are separated by single spaces with none before the first or after the last, so [1
        /// 2 3] comes out as "[1 2 3]".
        /// </summary>
        internal override void Write(Writer writer)
        {
            writer.Write("[");
            for (int i = 0; i < this._items.Count; i++)
            {
                if (i > 0)
                {
                    writer.Write(" ");
                }
                this._items[i].Write(writer);
            }
            writer.Write("]");
        }
    }

    /// <summary>
    /// A dictionary; its keys keep the order they were added in.
    /// </summary>
    internal class Dictionary : Atom
    {
        private readonly List<KeyValuePair<Name, Atom>> _entries = new List<KeyValuePair<Name, Atom>>();

        /// <summary>
        /// Drops any entry with an equal key before appending, so the key moves to the end and
        /// keeps only its latest value; Stream relies on this to add Length again each time it is
        /// written.
        /// </summary>
        public void Add(Name key, Atom value)
        {
            this._entries.RemoveAll(e => e.Key.Equals(key));
            this._entries.Add(new KeyValuePair<Name, Atom>(key, value));
        }

        /// <summary>
        /// Each entry is a key, a space and its value, followed by a newline.
        /// </summary>
        internal override void Write(Writer writer)
        {
            writer.Write("<<");
            foreach (KeyValuePair<Name, Atom> entry in this._entries)
            {
                entry.Key.Write(writer);
                writer.Write(" ");
                entry.Value.Write(writer);
                writer.Write("\n");
            }
            writer.Write(">>");
        }
    }
}
