/*
 * Holds a combatant's ped, blip, current target and sequence-running flag.
 */
using GTA;

namespace KillerKlowns
{
    public class Fighter
    {
        public Ped Ped { get; set; }
        public Blip Blip { get; set; }

        public Fighter Target { get; set; }

        public bool Sequenced { get; set; }
    }
}
