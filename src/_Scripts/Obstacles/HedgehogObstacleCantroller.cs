/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace Assets._Scripts.Obstacles
{
    public class HedgehogObstacleCantroller : MonoBehaviour
    {
    }
}
