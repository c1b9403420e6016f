/*
 * Component holding a texture and a head index that defaults to 1.
 */
using UnityEngine;

namespace proEscapeMasters
{
    public class SaveClothes : MonoBehaviour
    {
        public Texture tex;
        public int HeadIndex = 1;

    }
}
