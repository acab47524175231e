// Stand-in for the power-scheme library: it keeps the scheme last set in place of the operating
// system's active power scheme.
namespace MSIECO
{
    public static class CECO
    {
        public enum EnumECOPS
        {
            ECO_GAMMING,
            ECO_MOVIE,
            ECO_PRESENTATION,
            ECO_OFFICE,
            ECO_TURBOBATTERY,
            ECO_DISABLE,
            BALANCED,
            HIGH_PERFORMANCE,
            SAVING
        }

        static EnumECOPS scheme = EnumECOPS.BALANCED;

        public static int GetDefaultPowerScheme()
        {
            return (int)scheme;
        }

        public static void SetECOPowerScheme(EnumECOPS powerScheme)
        {
            scheme = powerScheme;
        }
    }
}
