/*
 * Collapses the many Race values into the three nation races Midland, Ismir and AzebianEmpire. The
 * other two methods return Race.None for anything else, while the UI variant passes unmatched
 * values through unchanged.
 */
namespace Assets.Scripts.RaceEnum
{
    public class NewRaceHelper
    {
        /// <summary>
        /// The sbyte is cast straight to Race, so it must hold the enum's underlying value; for
        /// example, a value equal to Race.Styrborg yields Race.Ismir.
        /// </summary>
        public static Race ConvertFromArticyToRace(sbyte value)
        {
            switch ((Race)value)
            {
                case Race.Logres:
                case Race.Wenedia:
                case Race.Midland:
                    return Race.Midland;

                case Race.Nordheim:
                case Race.Styrborg:
                case Race.Ismir:
                    return Race.Ismir;

                case Race.Azeb:
                case Race.Sangmar:
                case Race.AzebianEmpire:
                    return Race.AzebianEmpire;
            }
            return Race.None;
        }

        /// <summary>
        /// Unlike the other two mappings, this one does not group Azeb and Sangmar: they, and any
        /// other unlisted race, come back as given.
        /// </summary>
        public static Race HaxConvertRaceToProperRaceForUi(Race characterRace)
        {
            switch (characterRace)
            {
                case Race.Logres:
                case Race.Wenedia:
                case Race.Midland:
                    return Race.Midland;
                case Race.Nordheim:
                case Race.Styrborg:
                case Race.Ismir:
                    return Race.Ismir;
                default:
                    return characterRace;
            }
        }

        /// <summary>
        /// Uses the same grouping as ConvertFromArticyToRace, but takes a Race directly, so no cast
        /// is involved.
        /// </summary>
        public static Race ConvertRaceToNationRace(Race race)
        {
            switch (race)
            {
                case Race.Logres:
                case Race.Wenedia:
                case Race.Midland:
                    return Race.Midland;

                case Race.Nordheim:
                case Race.Styrborg:
                case Race.Ismir:
                    return Race.Ismir;

                case Race.Azeb:
                case Race.Sangmar:
                case Race.AzebianEmpire:
                    return Race.AzebianEmpire;
            }
            return Race.None;
        }

    }
}
