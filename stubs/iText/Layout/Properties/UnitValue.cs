// Stand-in for iText 7's iText.Layout.Properties.UnitValue: a length in points or in percent of the available width.
namespace iText.Layout.Properties
{
    public class UnitValue
    {
        private UnitValue(bool percent, float value)
        {
            IsPercent = percent;
            Value = value;
        }

        internal bool IsPercent { get; }

        internal float Value { get; }

        public static UnitValue CreatePercentValue(float value) => new UnitValue(true, value);

        public static UnitValue[] CreatePercentArray(float[] values)
        {
            var result = new UnitValue[values.Length];
            for (var i = 0; i < values.Length; i++)
                result[i] = CreatePercentValue(values[i]);
            return result;
        }

        internal double Resolve(double available) => IsPercent ? available * Value / 100 : Value;
    }
}
