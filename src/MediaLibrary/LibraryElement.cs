/*
 * Serializable library entry holding a name, a texture and its texture name.
 */
using System;
using UnityEngine;

namespace TelneMex.MediaLibrary
{
[Serializable]
public class LibraryElement
{
    public string name;
    public Texture2D texture;
    public string textureName;
}
}
