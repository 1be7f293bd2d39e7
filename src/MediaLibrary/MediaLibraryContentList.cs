/*
 * Serializable wrapper around a list of library elements; Initilize swaps in a new empty list
 * instead of clearing the old one.
 */
using System;
using System.Collections.Generic;

namespace TelneMex.MediaLibrary
{
[Serializable]
public class MediaLibraryContentList 
{
    public List<LibraryElement> mediaLibraryLocalList = new List<LibraryElement>();

    public void Initilize()
    {
        mediaLibraryLocalList = new List<LibraryElement>();
    }
}
}
