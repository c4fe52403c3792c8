/*
 * Version comparison that can stop at a chosen sublevel depth, alongside plain IComparable
 * ordering.
 */
using System;

namespace Telbetec.Utils
{
    public interface IVersionComparable<T> : IComparable<T>
    {
        new int CompareTo(T other, int toSublevel);
        bool Equals(T other, int toSublevel);

    }
}
