/*
 * Callbacks for each control panel action: duplicate, delete, export, rename and tags.
 */
namespace TelneMex.UI.Dashboard 
{ 
	public interface IControlPanelDelegate 
	{
		void DuplicateWasChosen();
		void DeleteWasChosen();
		void ExportWasChosen();
		void RenameWasChosen();
		void TagsWasChosen ();
	}
}
