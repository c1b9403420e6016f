using UnityEngine;


namespace proEscapeMasters
{
    /// <summary>
    /// 通用常量集合（预制体路径、配色）。
    /// </summary>
    public static class CommonHandle
    {
        /// <summary>
        /// 色不同预制路径
        /// </summary>
        public static string[] m_strsPath = new string[] {
            "ColorGroup/Red1/",
            "ColorGroup/Blue2/",
            "ColorGroup/Orange3/",
            "ColorGroup/Purple4/",
            "ColorGroup/Yellow5/",
        };

        /// <summary>
        /// 地砖颜色（与 <see cref="m_strsPath"/> 同套主题索引）
        /// </summary>
        public static Color[] m_colsGround = new Color[] {
            new Color(0.298f, 0.458f, 0.901f),
            new Color(0.768f, 0.796f, 0.984f),
            new Color(0.878f, 0.815f, 0.705f),
            new Color(0.984f, 0.937f, 0.698f),
            new Color(0.694f, 0.890f, 0.933f) };

        /// <summary>梯子绳索颜色</summary>
        public static Color[] m_colsLadder = new Color[] {
            new Color(0.603f, 0.615f, 0.937f),
            Color.white,
            new Color(0.498f, 0.509f, 0.545f),
            new Color(0.674f, 0.686f, 1f),
            new Color(0.674f, 0.686f, 1f)  };

        /// <summary>主摄像机背景</summary>
        public static Color[] m_colsCameraBg = new Color[] {
            new Color(0.345f, 0.329f, 0.784f),
            new Color(0.247f, 0.156f, 0.278f),
            new Color(0.329f, 0.086f, 0.2f),
            new Color(0.231f, 0.047f, 0.419f),
            new Color(0.478f, 0.039f, 0.262f)};

        /// <summary>小地图摄像机背景</summary>
        public static Color[] m_colsSaBg = new Color[] {  
            new Color(0.85f, 0.443f, 0.082f),
            new Color(0f, 0.8f, 1f),
            new Color(0.85f, 0.313f, 0.105f),
            new Color(0.972f, 0.823f, 0.145f),
            new Color(0.67f, 0.203f, 1f) };

        /// <summary>环境光-上</summary>
        public static Color[] m_colsAmbientSky = new Color[] { Color.white,
            new Color(0.901f, 1f, 0.874f),
            Color.white,
            Color.white,
            new Color(1f, 0.701f, 0.701f)  };

        /// <summary>环境光-中</summary>
        public static Color[] m_colsAmbientEquator = new Color[] { Color.white,
            new Color(0.839f, 0.674f, 1f),
            new Color(0.854f, 0.694f, 1f),
            new Color(0.752f, 0.639f, 0.543f),
            new Color(0.803f, 0.6f, 1f) };

        /// <summary>环境光-下</summary>
        public static Color[] m_colsAmbientGround = new Color[] { new Color(0.945f, 0f, 1f),
            new Color(0f, 0.478f, 1f),
            new Color(0.752f, 0.639f, 0.543f),
            new Color(0.717f, 0.09f, 0.752f),
            new Color(0f, 0.129f, 1f)  };

        /// <summary>地砖侧厚颜色（与地砖主题配套的侧面色）</summary>
        public static Color[] m_colsThickness = new Color[] { new Color(0.85f, 0.443f, 0.082f),
            new Color(0.023f, 0.584f, 0.745f),
            new Color(0.796f, 0.282f, 0.082f),
            new Color(0.894f, 0.588f, 0.16f),
            new Color(0.513f, 0.137f, 0.803f) };
    }
}
