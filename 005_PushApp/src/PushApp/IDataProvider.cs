/*
 * Contract for a source that raises video frames and identifies itself by key and provider types.
 */
using System;
using System.Collections.Generic;

namespace PushApp
{
	public interface IDataProvider
	{
		event EventHandler<CustomFrameData> VideoFrameReceived;

		IList<string> ProviderTypes { get; }
		string Key { get; }
	}
}
