/*
 * Declares an empty serializable UnityEvent subclass and a plain holder pairing a minimum and
 * maximum width, both set once by its constructor.
 */
using UnityEngine;
using System;

namespace ProgressBar.Utils
{
	[Serializable]
	public class OnCompleteEvent : UnityEngine.Events.UnityEvent
	{
	
	}

	public class FillerProperty
	{
		public float MaxWidth;
		public float MinWidth;
		
		public FillerProperty(float Min, float Max)
		{
			MinWidth = Min;
			MaxWidth = Max;
		}
	}
}
