/*
 * Holds inspector references to the undo and redo buttons and exposes them read-only within the
 * assembly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.EditSlidesPanel
{
	public class UndoRedoPanel : MonoBehaviour
	{
		[SerializeField]
		private Button redoButton;
		
		[SerializeField]
		private Button undoButton;

		internal Button UndoButton
		{
			get { return this.undoButton; }
		}
		
		internal Button RedoButton
		{
			get { return this.redoButton; }
		}
	}
}
