using System.Collections.Generic;

namespace Telbetec.RalriNex
{
	/// <summary>
	/// Capabilities that can also be listed as "Name|Value" pairs.
	/// </summary>
	internal interface ICapabilitiesList : ICapabilities, IEnumerable<KeyValuePair<string, string>>
	{
	}
}
