/*
 * Slide cell for kinetic mode; it shows its settings button on hover only while its remove button
 * is active.
 */
namespace TelneMex.UI.Slides
{
    public sealed class KineticSlideListViewCell : AbstractEditSlideListViewCell
    {
        protected override void ShowSettingsButton(bool isShow)
        {
            SettingsButton.SetActive(isShow && DeleteCellButton.activeSelf);
        }
    }
}
