/*
 * Turns a stored preset record into a read-only name and number, taking the number by parsing the
 * record's text with int.Parse.
 */
using SymCamera;

namespace QUARIRIA.ZallaRio.PTZTours
{
    public class PTZPresetInfo : IPTZPresetInfo
    {
        string _Description;
        int _Number;

        public PTZPresetInfo() { }

        public PTZPresetInfo(IPTZPresetData data)
        {
            // PresetData must be numeric text, as the (description, number) constructor writes;
            // other text throws FormatException.
            _Number = int.Parse(data.PresetData);
            _Description = data.Description;
        }
        public string Description
        {
            get { return _Description; }
        }

        public int Number
        {
            get { return _Number; }
        }
    }
}
