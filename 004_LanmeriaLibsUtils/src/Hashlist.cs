/*
 * Keeps a Hashtable and a parallel key list in step: Add, Remove, Clear and the string indexer's
 * setter update both, so Keys and the int indexer follow insertion order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Lanmeria.Libs.Utils
{
    /// <summary>
    /// Hashtable that keeps the insertion order: elements are reached by key and by index (FIFO)
    /// </summary>
    public class Hashlist : Hashtable
    {
        private readonly List<object> keys = new List<object>();

        public Hashlist()
        {
        }

        public override void Add(object key, object value)
        {
            // base.Add throws on a duplicate key before the key is listed, so the list never gains
            // a second copy.
            base.Add(key, value);
            keys.Add(key);
        }

        public override void Remove(object key)
        {
            base.Remove(key);
            keys.Remove(key);
        }

        public override void Clear()
        {
            base.Clear();
            keys.Clear();
        }

        public override ICollection Keys => keys.AsReadOnly();

        public object this[string Key]
        {
            get { return base[Key]; }
            set
            {
                if (!ContainsKey(Key))
                    keys.Add(Key);
                base[Key] = value;
            }
        }

        public object this[int Index]
        {
            // After Add a, Add b and Remove a, index 0 gives b's value; an index past the end
            // throws.
            get { return base[keys[Index]]; }
        }
    }
}
