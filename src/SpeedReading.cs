/*
 * Holds a fixed table that maps each ReadingSpeed to a letters-per-minute range, built on first
 * access and then kept in a static field. Each range precomputes its average and its letters per
 * second, which are used to turn text length into a reading time.
 */
using System.Collections.Generic;

public struct LettersPerMinuteRange {
    public LettersPerMinuteRange(int minValue, int maxValue) : this() {
        Min = minValue;
        Max = maxValue;
        // Integer division, so the average is truncated: (10 + 750) / 2 = 380, and 380 / 60f ≈
        // 6.33 letters per second. For Medium, (1250 + 1750) / 2 = 1500, giving 25 per second.
        Average = (Min + Max)/2;
        AveragePerSecond = Average/60f;
    }

    public int Min { get; private set; }
    public int Max { get; private set; }
    public float Average { get; private set; }
    public float AveragePerSecond { get; private set; }
}

public class SpeedReadingHolder {
    private static Dictionary<ReadingSpeed, LettersPerMinuteRange> _dict;

    public static Dictionary<ReadingSpeed, LettersPerMinuteRange> GetReadingData {
        get {
            // Built lazily and shared by all callers, so the same dictionary instance is returned
            // each time.
            if (_dict == null) _dict = GetSampleData();
            return _dict;
        }
    }

    private static Dictionary<ReadingSpeed, LettersPerMinuteRange> GetSampleData() {
        Dictionary<ReadingSpeed, LettersPerMinuteRange> dict = new Dictionary<ReadingSpeed, LettersPerMinuteRange>();
        dict.Add(ReadingSpeed.VerySlow, new LettersPerMinuteRange(10, 750));
        dict.Add(ReadingSpeed.Slow, new LettersPerMinuteRange(750, 1250));
        dict.Add(ReadingSpeed.Medium, new LettersPerMinuteRange(1250, 1750));
        dict.Add(ReadingSpeed.UpperMedium, new LettersPerMinuteRange(1750, 2250));
        dict.Add(ReadingSpeed.Fast, new LettersPerMinuteRange(2250, 2750));
        dict.Add(ReadingSpeed.VeryFast, new LettersPerMinuteRange(2750, 3250));
        dict.Add(ReadingSpeed.UltraFast, new LettersPerMinuteRange(3250, 6250));
        return dict;
    }
}
