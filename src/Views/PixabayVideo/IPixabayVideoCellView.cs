/*
 * Video result cell: visibility, texture and the activity indicator are write-only; the transform,
 * thumbnail id and preview URL are readable; the hit data can be read and written; it also takes a
 * non-null scroll rect and a string option callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TelneMex.Models.PixabayVideo;
using JetBrains.Annotations;


namespace TelneMex.Views.PixabayVideo
{
    public interface IPixabayVideoCellView
    {
                /// <summary>
                /// Properties with only a setter cannot be read back through this interface.
                /// </summary>
                bool                                IsVisible               {set;}

                        RectTransform               LocalTransform          {get;}

                        PixabayVideoResponse.PixabayVideoHit    PixabayData     {get; set;}

                        string          ThumbnailId     {get;}

                        Texture2D       Texture         {set;}

                        bool            ActivityIndicatorActive {set;}

                        string          PreviewUrl      {get;}



        void SetScrollRect      ([NotNull]      ScrollRect  scrollRect);

        void SetOptionSelectAction ( Action<string>  callback);
    }
}
