/*
 * Per-piece settings read by SingleBreakHandle: click-triggered breaking and trigger radius.
 */
using UnityEngine;

namespace proEscapeMasters
{
    public class SaveBreak : MonoBehaviour
    {
        public bool CanMouseBreak;

        public float m_Range;
    }
}
