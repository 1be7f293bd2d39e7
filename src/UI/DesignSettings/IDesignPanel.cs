/*
 * Panel that opens, closes and exposes its currently selected design cell.
 */
namespace TelneMex.UI.DesignSettings 
{ 
	public interface IDesignPanel 
	{
        BaseDesignCell SelectedCell { get; }

        void Open();
        void Close();
	}
}
