namespace Telbetec.RalriNex
{
    /// <summary>
    /// A fixed reference value for "*" in a definition; it holds no named values.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("CGetIntValueExt: Value = {Value}")]
    internal class CGetIntValueExt : IGetValueByType
    {
        public CGetIntValueExt(int f_Value)
        {
            Value = f_Value;
        }

        public int? Value { get; private set; }

        public int GetValue()
        {
            return (int)Value;
        }

        public int GetValue(string valueName)
        {
            return 0;
        }
    }
}
