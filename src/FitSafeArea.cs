/*
 * On Start, shrinks this object's RectTransform once by the insets from
 * welvabex.LyGames.getSafeInsets: offsetMax moves in by right and top, and offsetMin moves in by
 * left and bottom.
 */
using UnityEngine;
using UnityEngine.Events;

public class FitSafeArea : MonoBehaviour
{
    private struct SafeArea
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
    RectTransform _selfRect;
        
    // Use this for initialization
    void Start ()
    {
        _selfRect = GetComponent<RectTransform>();
        
        welvabex.Rect safeInsets = welvabex.LyGames.getSafeInsets();
        // For example, insets of top 44 and bottom 34 move the top edge down 44 and the bottom
        // edge up 34.
        _selfRect.offsetMax -= new Vector2(safeInsets.right,safeInsets.top);
        _selfRect.offsetMin += new Vector2(safeInsets.left,safeInsets.bottom);
    }
}
