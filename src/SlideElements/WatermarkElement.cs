/*
 * Image element for watermarks; its data carries an opacity, which is applied as the image's
 * alpha.
 */
using System;
using TelneMex.SlideElements.Datas;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.SlideElements
{
	public sealed class WatermarkElement : ImageElement
	{
		/// <summary>
		/// The getter builds WatermarkElementData from the image's current alpha when the base
		/// holds none. The setter accepts only WatermarkElementData and reapplies its opacity.
		/// </summary>
		public override BaseSlideElement Data
		{
			get
			{
				var data = base.Data;

				if (data == null) // базовый класс не вызывал применение данных.
				{
					var watremarkData = new WatermarkElementData();
					watremarkData.Opacity = TheImage.color.a;

					data = watremarkData;
					base.Data = data;
				}

				return data;
			}
			set
			{
				if (!(value is WatermarkElementData))
				{
					throw new ArgumentException("The specified object has an invalid type. Please specify an object derived from 'WatermarkData'.", "value");
				}

				base.Data = value;

				var watremarkData = (WatermarkElementData)value;
				ApplyOpacityColor(watremarkData.Opacity);
			}
		}

		/// <summary>
		/// Keeps the RGB channels and replaces alpha. Does nothing without an image and never
		/// writes the opacity back to the data.
		/// </summary>
		public void ApplyOpacityColor(float opacity)
		{
			if (TheImage != null)
			{
				TheImage.color = new Color(TheImage.color.r, TheImage.color.g, TheImage.color.b, opacity);
			}
		}
	}
}
