namespace proEscapeMasters
{
    /// <summary>
    /// Brush and grid sizes that GroundHandle hands to every floor.
    /// </summary>
    public class ScaleData
    {
        public float CubeSize;
        public float BrushSize;
        public float Circle1Range1;
        public float Circle1Range2;
        public float ColliderSize;
    }
}
