/*
 * Holds water production numbers: a high and a low morning value for dry, sunny, cloudy, rain and
 * storm weather, plus min–max ranges for rain and storm and a description. Every number defaults
 * to zero.
 */
using System.Xml.Serialization;


	public class WaterComponentData : BuildingComponentDataBase
	{
		public string BuildingDescription;

		public int MorningHighDryProduction;
		public int MorningLowDryProduction;

		public int MorningHighSunnyProduction;
		public int MorningLowSunnyProduction;

		public int MorningHighCloudyProduction;
		public int MorningLowCloudyProduction;

		public int MorningHighRainProduction;
		public int MorningLowRainProduction;

		public int MorningLowStormProduction;
		public int MorningHighStormProduction;

		public int RainProductionMin;
		public int RainProductionMax;

		public int StormProductionMin;
		public int StormProductionMax;

		
		public WaterComponentData() : base() { }
		public WaterComponentData(BuildingType type) : base(type) { }
	}
