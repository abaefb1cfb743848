using UnityEngine;

namespace tank.pritevo.evdaza
{
    /// <summary>
    /// Damage data passed to damage handlers.
    /// </summary>
    public class InfoHurt
    {
        //hurt
        public int Hurt;

        //Player GameObj which attack has mark
        public GameObject PlayerObject;
    }
}
