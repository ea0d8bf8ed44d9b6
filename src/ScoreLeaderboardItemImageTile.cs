/*
 * Stores profile pictures as files under the app's persistent data folder and shows them on a row.
 * A cached file is read into a texture, which is put on a new material for the Facebook picture
 * sprite, and the fallback sprite is hidden. Without a file, RevertToFallbackImage shows the
 * fallback instead.
 */
using System.IO;
using UnityEngine;

public class ScoreLeaderboardItemImageTile : MonoBehaviour
{
    public Shader shaderToUse;
    public PackedSprite fallbackImage;
    public PackedSprite facebookImage;
    public PackedSprite backImage;
    public PackedSprite frontImage;
    private static string path = @"/Images";
    private MeshRenderer _meshRenderer;
    private Mesh _mesh;
    private int _imageWidthInPixels = 50;
    private int _imageHeightInPixels = 50;
    private Material _scoreImageMat;
    
    public void UpdateTileWithImageFromCache(string userId){
        Texture2D texture = GetCachedImage(userId);
        // A missing or empty file leaves the current picture unchanged.
        if (texture != null)
            UpdateImage(texture);
    }
    
    public void RevertToFallbackImage(){
        facebookImage.Hide(true);
        fallbackImage.Hide(false);
    }
           
    void UpdateImage(Texture2D tex){
        // A new material is created on every update; the previous one and its picture are released.
        if (_scoreImageMat != null) {
            Destroy(_scoreImageMat.mainTexture);
            Destroy(_scoreImageMat);
        }
        Material scoreImageMat = new Material(shaderToUse);
        _scoreImageMat = scoreImageMat;
        scoreImageMat.SetTexture("_MainTex", tex);
        facebookImage.SetMaterial(scoreImageMat);
        // Sets UVs from pixel coordinates across the whole texture as loaded, so for a 50x50
        // picture the right and bottom edges are at 49.
        facebookImage.SetUVsFromPixelCoords(new Rect( 0, 0, tex.width-1, tex.height-1));
        facebookImage.Hide(false);
        fallbackImage.Hide(true);
    }
    
    public bool HasCachedImage(string userId)
    {
        return File.Exists(GetImagePath(userId));
    }

    Texture2D GetCachedImage(string userId){
        Texture2D tex = null;
        if (File.Exists(GetImagePath(userId))){
            byte[] texBytes = File.ReadAllBytes(GetImagePath(userId));
            if (texBytes != null && texBytes.Length > 0){
                // The 50x50 size is only a starting size; Texture2D.LoadImage replaces it with the
                // decoded picture's own size.
                tex = new Texture2D(_imageWidthInPixels,_imageHeightInPixels, TextureFormat.ARGB32, false);
                LoadImageToTex(tex, texBytes);
            }
        }
        return tex;
        
    }
    
    void LoadImageToTex(Texture2D tex, byte[] bytes){
        tex.LoadImage(bytes);
        tex.filterMode = FilterMode.Bilinear;
    }
    
    public static void CacheImage(string userId, byte[] bytes){
        // Creates the folder on first use; an existing file for the same id is overwritten.
        if(!Directory.Exists(Application.persistentDataPath + path)){
                    Directory.CreateDirectory(Application.persistentDataPath + path);
                }
        File.WriteAllBytes(GetImagePath(userId), bytes);
    }
    
    static string GetImagePath(string userId){
        // One file per user id, so the same id always maps to the same cached picture.
        return Application.persistentDataPath + path + "/userImage" + userId + ".png?type=large";
    }
}
