/*
 * Five string-array properties, Bag through TopClothingColor, each null until assigned and with no
 * behavior.
 */
namespace WaveVMSApi
{
    public class Attributesupportinfo5
    {
        public string[] Bag { get; set; }
        public string[] BottomClothingColor { get; set; }
        public string[] Gender { get; set; }
        public string[] Hat { get; set; }
        public string[] TopClothingColor { get; set; }
    }
}
