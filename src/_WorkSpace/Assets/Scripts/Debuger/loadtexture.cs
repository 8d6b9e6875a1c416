/*
 * Reads "0-0.png" from Application.dataPath, decodes it with LoadImage, copies its pixels into a
 * new texture of the requested format without mipmaps, and assigns that texture to this Renderer's
 * material. Start uses ARGB4444, so the pixels are re-stored at that precision. A missing file
 * makes FileStream throw, and a missing Renderer makes the last line fail.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class loadtexture : MonoBehaviour {

	// Use this for initialization
	void Start () {
        LoadTex( TextureFormat.ARGB4444 );
	}

    private IEnumerator loadTexture() {
        LoadTex( TextureFormat.RGB24 );

        while( true ) {
            yield return new WaitForSeconds( 1 );

            Debuger.LogWarning( "32." );

            yield return new WaitForSeconds( 1 );
        }
        
    }

    private void LoadTex(TextureFormat format) {
        var bytes = OReadBinary( Application.dataPath , "0-0.png" );

        int change_index = 52;
        byte[] bytes123 = new byte[bytes.Length - change_index];
        Buffer.BlockCopy( bytes , change_index , bytes123 , 0 , bytes.Length - change_index );

        // 创建空的贴图
        Texture2D texture_src = new Texture2D(0 , 0);
        // LoadImage会自动检测格式、尺寸等 （注：LoadImage之后，mipmap会变为false、filterMode会变为Bilinear、wrapMode会变为Repeat，这3点需要特别注意）
        texture_src.LoadImage(bytes);

        // The size comes from the decoded source, so the two GetPixels and SetPixels arrays have
        // the same length.
        Texture2D texture = new Texture2D(texture_src.width , texture_src.height , format , false );
        Debuger.LogError( "LoadTex: " + texture.format + " , " + texture_src.width + " , " + texture_src.height);
        texture.SetPixels( texture_src.GetPixels() );
        // Apply uploads the copied pixels; without it the new texture would not show them.
        texture.Apply();
        Debuger.LogError( "LoadImage: " + texture.format );
        // 把这张贴图作为material的顶层贴图
        GetComponent<Renderer>().material.mainTexture = texture;
    }


    /// <summary>
    /// 读取资源
    /// </summary>
    /// <param name="path"></param>
    /// <param name="filename"></param>
    /// <returns></returns>
    static public byte[] OReadBinary( string path , string filename ) {
        String temp = path;
        // With an empty filename, path itself is opened; otherwise the two parts are joined with
        // "/".
        if( filename != String.Empty ) {
            temp = path + "/" + filename;
        }

        FileStream f = new FileStream( temp , FileMode.Open , FileAccess.Read );
        if( f != null ) {
            BinaryReader br = new BinaryReader( f );
            // Reads the whole file in one call, using its length as the byte count.
            byte[] buffer = br.ReadBytes( (int)( f.Length ) );
            f.Close();
            return buffer;
        }
        return null;
    }
}
