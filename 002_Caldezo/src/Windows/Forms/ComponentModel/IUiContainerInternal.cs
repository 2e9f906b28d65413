/*
 * Internal extension of IUiContainer that adds attaching and detaching an IUiControl; it holds no
 * implementation itself.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using Caldezo;
using Caldezo.AttributeGraph;
using Caldezo.Windows.Forms.ComponentModel;
using Caldezo.ComponentModel.Design;

namespace Caldezo.Windows.Forms.ComponentModel
{
	internal interface IUiContainerInternal : IUiContainer
	{
		void AttachControl( IUiControl ctl );
		void DetachControl( IUiControl ctl );
	}
}
