/*
 * Save row for the weather: SetData copies six values from a WeatherManager, and the v5_0 pair
 * writes and reads them as binary.
 */
using System;
using System.Collections.Generic;
using System.IO;

public sealed class WeatherSaveGameRow : SaveGameRow
{
	#region Constructors

	/// <summary>
	/// Defaults for a row that has nothing loaded yet; DryWeatherOccured keeps its false default.
	/// </summary>
	public WeatherSaveGameRow()
	{
		this.CurrentWeather = WeatherState.Sunny;
		this.CurrentWeatherNumber = 5;
		this.LastDayWeatherNumber = 0;
		this.DaysNoRainOrStorm = 0;
		this.TwoDaysSunny = false;
	}

	#endregion

	#region Properties

	public override Dictionary<FormatterVersion,
		Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>> BinaryFormatter
	{
		get
		{
			return _binaryFormatters;
		}
	}

	public WeatherState CurrentWeather { get; private set; }
	public int CurrentWeatherNumber { get; private set; }
	public int LastDayWeatherNumber { get; private set; }
	public int DaysNoRainOrStorm { get; private set; }
	public bool TwoDaysSunny { get; private set; }
	public bool DryWeatherOccured { get; private set; }

	#endregion

	#region v5.0

	/// <summary>
	/// The layout is the enum as an Int32, three more Int32 values and then two booleans, which
	/// comes to 4 × 4 + 2 = 18 bytes because BinaryWriter writes a bool as one byte. The reader
	/// must use the same order.
	/// </summary>
	public static void Serialize_v5_0(BinaryWriter writer, SaveGameRow row)
	{
		var item = row as WeatherSaveGameRow;
		writer.Write((int)item.CurrentWeather);
		writer.Write(item.CurrentWeatherNumber);
		writer.Write(item.LastDayWeatherNumber);
		writer.Write(item.DaysNoRainOrStorm);
		writer.Write(item.TwoDaysSunny);
		writer.Write(item.DryWeatherOccured);
	}

	public static void Deserialize_v5_0(BinaryReader reader, SaveGameRow row)
	{
		var item = row as WeatherSaveGameRow;
		// The enum is restored by casting the stored int, so its numeric values must stay as they
		// were when written.
		item.CurrentWeather = (WeatherState)reader.ReadInt32();
		item.CurrentWeatherNumber = reader.ReadInt32();
		item.LastDayWeatherNumber = reader.ReadInt32();
		item.DaysNoRainOrStorm = reader.ReadInt32();
		item.TwoDaysSunny = reader.ReadBoolean();
		item.DryWeatherOccured = reader.ReadBoolean();
	}

	#endregion

	#region Methods

	public override void SetData(params object[] param)
	{
		// param[0] is expected to be the WeatherManager whose values are copied.
		var wManager = param[0] as WeatherManager;
		this.CurrentWeather = wManager.CurrentWeather;
		this.CurrentWeatherNumber = wManager.CurrentWeatherNumber;
		this.LastDayWeatherNumber = wManager.LastDayWeatherNumber;
		this.DaysNoRainOrStorm = wManager.DaysNoRainOrStorm;
		this.TwoDaysSunny = wManager.TwoDaysSunny;
		this.DryWeatherOccured = wManager.DryWeatherOccured;
	}

	#endregion

	#region Static Fields

	/// <summary>
	/// Maps each format version to a reader-then-writer pair; v5_0 is the only entry.
	/// </summary>
	private static Dictionary<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
		_binaryFormatters = new Dictionary
			<FormatterVersion, Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>>
			{
				{FormatterVersion.v5_0, new Pair<Action<BinaryReader, SaveGameRow>, Action<BinaryWriter, SaveGameRow>>(Deserialize_v5_0, Serialize_v5_0)}
			};

	#endregion
}
