/*
 * Exposes one integer, either as a nullable Value or through GetValue().
 */
using System;

namespace Telbetec.RalriNex
{
    interface IGetSingleValue
    {
        Nullable<int> Value
        {
            get;
        }
        int GetValue();
    }
}
