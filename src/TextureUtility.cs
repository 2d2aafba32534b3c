/*
 * Builds textures from raw bytes. LoadPVRTexture reads the size and metadata length from fixed
 * header offsets, then uploads the bytes that follow the 52-byte header and the metadata.
 * IsInvalidWWWTexture flags a null texture or one that is 8 by 8.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public static class TextureUtility
{
    // structure of PVR files
    // http://cdn.imgtec.com/sdk-documentation/PVR+File+Format.Specification.pdf
    public static Texture2D LoadPVRTexture(byte[] dataBytes, [Optional, DefaultParameterValue(TextureFormat.PVRTC_4BPP_RGBA)] TextureFormat textureFormat, bool mipmap = false, bool linear = true)
    {
        int dataLength = dataBytes.Length;

        int textureWidth = BitConverter.ToInt32(dataBytes, 24);
        int textureHeight = BitConverter.ToInt32(dataBytes, 28);

        int metaDataLength = BitConverter.ToInt32(dataBytes, 48);
        int textureDataStartIndex = 52;

        // Example: a 1000-byte file with 0 metadata bytes leaves 948 bytes of texture data.
        byte[] textureData = new byte[dataLength - textureDataStartIndex - metaDataLength];
        Buffer.BlockCopy(dataBytes, textureDataStartIndex + metaDataLength, textureData, 0, dataLength - textureDataStartIndex - metaDataLength);

        // Texture2D takes width first, so the value read at offset 28 becomes the width and the
        // one at 24 the height.
        Texture2D pvrTexture = new Texture2D(textureHeight, textureWidth, textureFormat, mipmap, linear);
        pvrTexture.LoadRawTextureData(textureData);
        pvrTexture.Apply();

        return pvrTexture;
    }

    public static bool IsInvalidWWWTexture(Texture2D texture)
    {
        if (texture == null)
        {
            return true;
        }

        return (texture.width == 8 && texture.height == 8);
    }
}
