/*
 * Named, typed layer of items that sorts by its index string.
 */
using System;
using System.Collections.Generic;

namespace Oozi.Model
{
    [Serializable]
    public class Layer<T> : IComparable<Layer<T>>, ILayer
    {
        public String index;
        public LayerType type;
        public String name;

        public List<T> items = new List<T>();

        public int getIndex()
        {
            // int.Parse throws if index is not a whole number.
            return int.Parse(index);
        }

        public LayerType getType()
        {
            return type;
        }

        public String getName()
        {
            return name;
        }

        public int CompareTo(Layer<T> other)
        {
            // Compares the index strings rather than parsed numbers, so "10" sorts before "9".
            return index.CompareTo(other.index);
        }
    }
}
