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
           
            if (!Double.TryParse(_val.Replace('.', ','), out _d))
            {
                return null;
            }
            // Kilograms to grams, truncated: "0,7505" gives 750.
            TareData _t = new TareData((int)(_d*1000F), _name);
            
            return _t;
        }

    }
}
