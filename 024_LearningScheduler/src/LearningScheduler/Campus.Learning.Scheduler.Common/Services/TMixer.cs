/*
 * Builds a deck in which each value of T appears a requested number of times, then reorders it so
 * that equal values are spread as evenly as possible. Shuffle() gives every item a fresh random
 * Guid tag and sorts by it. Shuffle(count) scores the current order with dispersion, then keeps
 * shuffling a second list holding the same items and swaps it in whenever its score is lower.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Campus.Learning.Scheduler.Common.Services
{
    /// <summary>
    /// Равномерно смещает элементы коллекции друг относительно друга
    /// </summary>
    public class TMixer<T> : IEnumerable<T> where T : IComparable
    {
        /// <summary>
        /// One deck slot. Tag is only a sort key that each shuffle rewrites, so comparing two items
        /// compares random Guids and ignores ItemType.
        /// </summary>
        class MixerItem : IComparable<MixerItem>
        {
            private T type;
            public T ItemType
            {
                get { return type; }
                set { type = value;}
            }

            public Guid Tag;

            #region IComparable<MixerItem> Members

            public int CompareTo(MixerItem other)
            {
 	            return this.Tag.CompareTo(other.Tag);
            }

            #endregion
        }

        /// <summary>
        /// Per-value statistics for dispersion: First and Last are indices of the first and latest
        /// occurrence, M is the ideal gap and D is the running sum of squared gap errors. Being a
        /// struct, it is copied out of the dictionary, so each change must be stored back.
        /// </summary>
        struct Prop
        {            
            public int? First;
            public int? Last;

            public double M;
            public double D;
        }

        private List<MixerItem> lsDeck = new List<MixerItem>();

        public TMixer() { }

        public TMixer(IEnumerable<KeyValuePair<T, int>> types) 
        {
            AddRange(types);
        }

        public void Add(T type, int count)
        {
            for(int i = 0; i < count; i++)
                lsDeck.Add(new MixerItem(){ ItemType = type});
        }

        public void AddRange(IEnumerable<KeyValuePair<T, int>> types)
        {
            foreach(KeyValuePair<T, int> pair in types)
                for (int i = 0; i < pair.Value; i++)
                    lsDeck.Add(new MixerItem() { ItemType = pair.Key });
        }

        /// <summary>
        /// i advances only when nothing was removed, because RemoveAt shifts the next item into
        /// slot i; every item that compares equal to type goes.
        /// </summary>
        public void Remove(T type)
        {
            int i = 0;
            while(i < lsDeck.Count)
                if (lsDeck[i].ItemType.CompareTo(type) == 0)
                    lsDeck.RemoveAt(i);
                else
                    i++;
        }

        public T this[int i]
        {
            get { return lsDeck[i].ItemType; }
        }

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            foreach(MixerItem item in lsDeck)
                yield return item.ItemType;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            foreach (MixerItem item in lsDeck)
                yield return item.ItemType;
        }

        #endregion

        private void shuffle(List<MixerItem> deck)
        {
            foreach (MixerItem item in deck)
                item.Tag = Guid.NewGuid();

            deck.Sort();
        }

        /// <summary>
        /// For each value, every gap between neighbouring occurrences, plus the wrap-around gap, is
        /// compared with M = deck size / count, and the squares are summed. With four items, A B A
        /// B gives M = 2 and all gaps 2, so the score is 0. A A B B gives gaps 1 and 3 for each
        /// value, so the score is 4. Every value in deck must be a key in types.
        /// </summary>
        private double dispersion(List<MixerItem> deck, IEnumerable<KeyValuePair<T, int>> types)
        {
            Dictionary<T, Prop> ds = new Dictionary<T, Prop>();
            foreach(KeyValuePair<T, int> pair in types) 
                ds.Add(pair.Key, new Prop(){ M = (double)deck.Count/pair.Value });

            for (int i = 0; i < deck.Count; i++)
            {
                T type = deck[i].ItemType;
                Prop p = ds[type];

                // A first occurrence has no preceding gap; its gap is added after the loop as the
                // wrap-around.
                if (!p.First.HasValue) p.First = i;
                else
                {
                    double d = (i - p.Last.Value) - p.M;
                    p.D += Math.Pow(d, 2);
                }

                p.Last = i;

                ds[type] = p;
            }

            foreach (T key in new List<T>(ds.Keys))
            {
                Prop p = ds[key];
                // The circular gap runs from Last to the end of the deck, then from the start to
                // First.
                int back = p.First.Value + deck.Count - p.Last.Value;
                p.D += Math.Pow((back - p.M), 2);
                ds[key] = p;
            }

            double res = 0;
            foreach (Prop p in ds.Values)
                res += p.D;

            return res;
        }

        /// <summary>
        /// Перемешать без сохранения равномерности
        /// </summary>
        public void Shuffle()
        {
            shuffle(lsDeck);
        }

        /// <summary>
        /// Она же оптимизация, метод
        /// </summary>
        public double Shuffle(int count)
        {
            Dictionary<T, int> types = new Dictionary<T, int>();
            foreach (MixerItem item in lsDeck)
                if(!types.ContainsKey(item.ItemType))
                    types.Add(item.ItemType, 1);
                else
                    types[item.ItemType] = types[item.ItemType] + 1;

            double md = dispersion(lsDeck, types);

            // lsBuff shares the item objects. After a swap it becomes the old deck and is
            // reshuffled freely. Only a strictly lower score replaces lsDeck, and a count of zero
            // or less returns the current score unchanged.
            List<MixerItem> lsBuff = new List<MixerItem>(lsDeck);
            for (int i = 0; i < count; i++)
            {
                shuffle(lsBuff);
                double d = dispersion(lsBuff, types);
                if (d < md)
                {
                    List<MixerItem> tmp = lsDeck;
                    lsDeck = lsBuff;
                    lsBuff = tmp;
                    md = d;
                }
            }

            return md;
        }
    }
}
