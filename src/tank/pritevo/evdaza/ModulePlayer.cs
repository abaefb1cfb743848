/*
 * Holds the InfoPlayer that the other modules on the same tank read for id, camp, life and score.
 */
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class ModulePlayer : MonoBehaviour
    {
        public InfoPlayer Player {get;set;}
    }
}
