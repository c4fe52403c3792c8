/*
 * Extends the single-value reader with an integer lookup by name.
 */
namespace Telbetec.RalriNex
{
    internal interface IGetValueByType : IGetSingleValue
    {
        int GetValue(string valueName);
    }
}
