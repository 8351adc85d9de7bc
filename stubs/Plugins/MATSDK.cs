// Stands in for the MAT install-tracking SDK: records what it is given, nothing else.
namespace MATSDK
{
	public static class MATBinding
	{
		public static void Init(string advertiserId, string conversionKey)
		{
			PluginLog.Add("MATBinding.Init", advertiserId, conversionKey);
		}

		public static void MeasureSession()
		{
			PluginLog.Add("MATBinding.MeasureSession");
		}
	}
}
