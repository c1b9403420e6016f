/*
 * Captures the current contents of the MainMono render textures and writes them to persistent
 * storage, one House file per index plus a single Win file. It also returns the captured texture.
 * SetCom must run first, because both captures read their render texture from Com.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace proEscapeMasters
{
public class PictureHandle 
{
    MainMono Com;
    //保存的时候必须存下最后的画面，就是遮罩画面+背景
    public  Texture2D SavePicture(int index)
    {
        return __SavePicture(index);
    }
    public  Texture2D SaveWinPicture()
    {
       return  __SaveWinPicture();
    }
    public  void RemoveAtAll()
    {
        __RemoveAtAll();
    }
    public void  SetCom(MainMono com)
    {
        Com = com;
    }
    private Texture2D __SavePicture(int index)
    {
        RenderTexture rt=Com.m_renGet;
        // ReadPixels copies from the active render texture, so this must be set first. RGB24 drops
        // alpha, and Apply uploads the read pixels so the returned texture can be drawn.
        RenderTexture.active = rt;
        Texture2D png = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        png.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        png.Apply();
        // The bytes are PNG encoded although the name ends in .jpg. MainMono loads the file under
        // that same name, and saving the same index again overwrites it.
        byte[] bytes = png.EncodeToPNG();
        string filename =Application.persistentDataPath + "/House"+index+ ".jpg";
        File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));
        return png;
    }
    private Texture2D __SaveWinPicture()
    {
        // Same steps as __SavePicture. Each call overwrites the single Win file.
        RenderTexture rt = Com.m_renWin;
        RenderTexture.active = rt;
        Texture2D png = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        png.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        png.Apply();
        byte[] bytes = png.EncodeToPNG();
        string filename = Application.persistentDataPath + "/Win" + ".jpg";
        File.WriteAllBytes(filename, bytes);
        
        return png;
    }
    /// <summary>
    /// Empty: nothing is released here, and Com stays set.
    /// </summary>
    private void __RemoveAtAll()
    {

    }

}
}
