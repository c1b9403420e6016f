/*
 * Carries the ColorGroup whose integer value indexes the ground and sand color tables.
 */
using UnityEngine;

namespace proEscapeMasters
{
    public class SelectColorGroup : MonoBehaviour
    {
        public ColorGroup Color;
    }

}
