/*
 * Flag holds a string value and converts implicitly to that string; Flags is a list of flags that
 * skips duplicates on Add and prints its values joined with '|'.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GALRALIX.X3E.EffectEditor.Dummy
{
    class Flag
    {
        private string val;
        public Flag(string val)
        {
            this.val = val;
        }
        public static implicit operator string(Flag f)
        {
            return f.val;
        }
        public override string ToString()
        {
            return (string)this;
        }
        public override bool Equals(object obj)
        {
            // Any argument that is not a Flag, null included, throws instead of returning false;
            // otherwise the values are compared case-sensitively with string.Compare.
            if (!(obj is Flag)) throw new ArgumentException();
            return string.Compare(val, ((Flag)obj).val) == 0;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    class Flags : List<Flag>
    {
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Count; i++)
            {
                sb.Append(this[i]);
                sb.Append('|');
            }
            // Drops the trailing separator, so "A" and "B" print as "A|B" and an empty list prints
            // as "".
            if (sb.Length > 0)
                sb.Length--;
            return sb.ToString();
        }

        /// <summary>
        /// Hides List.Add, so duplicates are filtered only when the call goes through a Flags-typed
        /// reference; IndexOf matches items through Flag.Equals.
        /// </summary>
        public new void Add(Flag f)
        {
            if (IndexOf(f) < 0)
                base.Add(f);
        }
    }
}
