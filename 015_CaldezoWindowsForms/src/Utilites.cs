/*
 * Static helpers set the Visible, Enabled or Checked state on an untyped object, and the file
 * declares the interfaces, enums and delegates shared by this UI command layer. Each setter first
 * tries the project's property interface. Visible and Enabled then fall back to
 * System.Windows.Forms.Control. Each setter returns whether the value was applied, so callers can
 * treat unknown objects without casting. The interfaces compose, so an IUiCommand or ITabButton
 * qualifies for several setters.
 */
using System;
using System.Collections.Generic;
using Caldezo.Integrator;


namespace Caldezo.Windows.Forms
{
    public class Utilites
    {
        /// <summary>
        /// The private constructor blocks instantiation; every member of the class is static.
        /// </summary>
        private Utilites() { }

        /// <summary>
        /// The interface check runs before the Control check, so an object that is both an
        /// IVisibleProperty and a Control is set through the interface only. Null or any other type
        /// yields false, because both `as` casts produce null.
        /// </summary>
        public static bool SetControlVisibleProperty(object control, bool value)
        {
            IVisibleProperty visibleProperty = control as IVisibleProperty;

            if (visibleProperty != null)
            {
                visibleProperty.Visible = value;
                return true;
            }

            System.Windows.Forms.Control formsControl = control as System.Windows.Forms.Control;

            if (formsControl != null)
            {
                formsControl.Visible = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same order as the Visible setter: IEnabledProperty wins over Control, and a null or
        /// unsupported object returns false without change.
        /// </summary>
        public static bool SetControlEnabledProperty(object control, bool value)
        {
            IEnabledProperty enabledProperty = control as IEnabledProperty;

            if (enabledProperty != null)
            {
                enabledProperty.Enabled = value;
                return true;
            }

            System.Windows.Forms.Control formsControl = control as System.Windows.Forms.Control;

            if (formsControl != null)
            {
                formsControl.Enabled = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other two setters, this one has no Control fallback, so a plain Forms control
        /// such as a CheckBox returns false here.
        /// </summary>
        public static bool SetControlCheckedProperty(object control, bool value)
        {
            ICheckedProperty checkedProperty = control as ICheckedProperty;

            if (checkedProperty != null)
            {
                checkedProperty.Checked = value;
                return true;
            }
            
            return false;
        }


    }
    public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);

    public enum ColorSet
    {
        System,
        Web,
        Custom
    }

    public enum ColorSortOrder
    {
        Name,
        Brightness,
        Hue,
        Saturation,
        Distance,
        Unsorted,
    }


    public delegate void ConnectorEventHandler(object sender, ConnectorEventArgs e);


    /// <summary>
    /// Bit flags meant to be OR-ed. All is 0x01|0x02|0x04 = 0x07, so it does not include
    /// WithoutImport (0x08); combining All|WithoutImport gives 0x0F.
    /// </summary>
    [Flags]
    public enum CreateDatabaseOptions
    {
        None        = 0x00,
        ClusterSize = 0x01,
        Versioning  = 0x02,
        DomainName  = 0x04,
        All         = 0x07,
        /// <summary>
        /// The new database is made without its template; no field of the dialog depends on it.
        /// </summary>
        WithoutImport = 0x08,
    }

    public delegate void CreateRepeatedEventHandler(object sender, ControlRepeaterEventArgs re);

    public enum DesktopComponentDisposition
    {
        Alone,
        Child,
        Owned,
        Modal,
        DesktopWindow
    }


    public interface ICheckedProperty
    {
        bool Checked { get; set; }
    }

    public interface IPaintHelper
    {
        void Paint(object sender, System.Windows.Forms.PaintEventArgs pe);
    }


    public interface IPrimaryWindow
    {
        IUiCommandsCollection  Commands { get; }
        IUiCommand[]           GetCommands(string messageName);
        IUiCommand             GetCommand(string name);
        object                 ActiveComponent { get; set; }
        void                   Close();

        event EventHandler     Ready;
       
    }


    public interface IRepeatedControl
    {
        int  Index { get; set; }
        bool Scrolling { get; set; }
    }


    /// <summary>
    /// IVisibleProperty arrives both directly and through ITabElement; either way,
    /// SetControlVisibleProperty and SetControlCheckedProperty both succeed on a tab button.
    /// </summary>
    public interface ITabButton : ITabElement, IVisibleProperty, ICheckedProperty
    {
        event EventHandler CheckedChanged;
    }

    public interface ITabElement : IVisibleProperty
    {
        bool Fellowship { get; set; }
    }


    /// <summary>
    /// Through IUiControl and its own list, a command implements all three property interfaces, so
    /// every Utilites setter returns true for it.
    /// </summary>
    public interface IUiCommand : IUiContainer, IUiControl, IReleasable, IEnabledProperty, ICheckedProperty, IVisibleProperty, IUiControlEvents
    {
        bool ActivateCommand(bool cancel);
    }

    /// <summary>
    /// Commands can be looked up by position or by name; Count bounds the integer indexer.
    /// </summary>
    public interface IUiCommandsCollection : System.Collections.IEnumerable
    {
        IUiCommand this[int index] { get; }
        IUiCommand this[string name] { get; }
        int Count { get; }
    }


    public interface IUiContainer
    {
        IUiControlsCollection Controls { get; }
    }


    /// <summary>
    /// MergeOrder is read-only, so a control reports its merge position but callers cannot change
    /// it through this interface.
    /// </summary>
    public interface IUiControl: IReleasable, IEnabledProperty, ICheckedProperty, IVisibleProperty
    {
        void AttachCommand(Reflection.UiCommandDescriptor command);

        ObjectHandle CommandId { get; set; }

        event System.ComponentModel.CancelEventHandler InvokeCommand;

        int          MergeOrder { get; }
    }

    public interface IUiControlEvents: IEnabledChangedEvent
    {
        event EventHandler VisibleChanged;
        
        event EventHandler CheckedChanged;
    }

    public interface IUiControlFactory
    {
        IUiControl CreateControl(object descriptor);
    }

    /// <summary>
    /// Add returns an int, unlike Remove, and the indexer is settable, so slots can be replaced in
    /// place.
    /// </summary>
    public interface IUiControlsCollection : System.Collections.ICollection
    {
        int          Add(IUiControl control);
        void         Remove(IUiControl control);
        IUiControl  this[int index] { get; set; }
    }

    public interface IVisibleProperty
    {
        bool Visible { get; set; }
    }
    public enum LayoutDirection
    {
        Horizontal,
        Vertical
    }
    /// <summary>
    /// Every Short member has the 0x20 bit set (0x21 to 0x26), while the two Brief members use only
    /// the low bits, 0x01 and 0x02.
    /// </summary>
    public enum MessageBoxStyle
    {
        BriefDismiss            = 0x01,

        BriefOK                 = 0x02,

        ShortAbortRetryIgnore   = 0x21,

        ShortOK                 = 0x22,
        
        ShortOKCancel           = 0x23,

        ShortRetryCancel        = 0x24,

        ShortYesNo              = 0x25,

        ShortYesNoCancel        = 0x26,
    }
    public enum SelectionBehavior
    {
        SingleSelect,
        MultiSelect,
        ManualSelect,
    }
}
