/*
 * Marks a field with an empty PropertyAttribute that carries no settings.
 */
using UnityEngine;

namespace WelbeVel.Tools
{
    public class Vector3PositionAttribute : PropertyAttribute 
    {
        public Vector3PositionAttribute() { }
    }
}
