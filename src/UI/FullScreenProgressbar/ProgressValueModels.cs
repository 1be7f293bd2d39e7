/*
 * Three ways to turn progress into the string the overlay shows: raw text, a percentage, or a
 * done/total count.
 */
using UnityEngine;

namespace TelneMex.UI.FullScreenProgressbar
{
    public class TextProgress : IProgressValueModel
    {
        public TextProgress(string value)
        {
            StringValue = value;
        }

        public string StringValue { get; }
    }

    public class PercentProgress : IProgressValueModel
    {
        public PercentProgress(float min, float max, float value)
        {
            // InverseLerp clamps to 0..1, so the result stays between 0% and 100%. For example,
            // min 0, max 200 and value 50 give 0.25, which becomes "25%".
            StringValue = Mathf.RoundToInt(Mathf.InverseLerp(min, max, value) * 100) + "%";
        }

        public string StringValue { get; }
    }

    public class CreateFramesProgress : IProgressValueModel
    {
        public CreateFramesProgress(int done, int total)
        {
            StringValue = done + " / " + total;
        }

        public string StringValue { get; }
    }
}
