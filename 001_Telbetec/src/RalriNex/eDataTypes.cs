/*
 * Kinds of value a data field can hold, from strings and numbers to dates, bar codes, lists, IP
 * addresses and stock. Unknown is zero, the default.
 */
using System;

namespace Telbetec.RalriNex
{
    enum eDataTypes
    {
        Unknown         = 0,
        String          = 1,
        ID              = 2,
        Number          = 3,
        BarCode         = 4,
        Date            = 5, 
        Time            = 6,
        Bool            = 7,
        SubstituteTexts = 8,
        ListID          = 9,
        ItemList        = 10,
        IP              = 11,
        ProgKeyNumber   = 12,
        Stock           = 13,
    }
}
