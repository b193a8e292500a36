using System;

namespace ScalesTerminal
{
    /// <summary>
    /// Fields are written by BinaryFormatter, so renaming them breaks files already saved.
    /// </summary>
    [Serializable]
    class TareData
    {
        public int TareValue = 0;
        public string TareDescription = "";

        public TareData(int _value, string _name)
        {
            TareValue = _value;
            TareDescription = _name;

        }
        public static TareData GetNewTareData(string _val, string _name)
        {
            double _d = 0.0;
           
            // Either separator is the decimal one, whatever the culture.
            if (!Double.TryParse(_val.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _d))
            {
                return null;
            }
            // Kilograms to grams, truncated: "0,7505" gives 750. The product is first rounded to
            // 6 places, so "1,005" (1004.9999999999999) gives 1005.
            TareData _t = new TareData((int)Math.Round(_d*1000F, 6), _name);
            
            return _t;
        }

    }
}
