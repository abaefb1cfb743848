/*
 * Pairs a hurt callback with a priority value.
 */
using System;
using UnityEngine;

namespace tank.pritevo.evdaza
{
    public class InfoHurtCall
    {
        public int Priority;
        public Action<InfoHurt> Action;
    }

}
