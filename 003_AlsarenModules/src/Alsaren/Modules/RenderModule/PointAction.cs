namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// What the pointer did: the render host reports each mouse, touch or menu action on a visual area with one of these.
    /// The tools spell one action in several ways (New, DOWN, Click, Press ... for a left press); every spelling of one
    /// action shares its value.
    /// </summary>
    public enum PointAction
    {
        /// <summary>None</summary>
        None,

        /// <summary>Active</summary>
        Active,

        /// <summary>ActiveButtonDown</summary>
        ActiveButtonDown,

        /// <summary>ContextMenuClicked</summary>
        ContextMenuClicked,

        /// <summary>Cop</summary>
        Cop,

        /// <summary>Exited</summary>
        Exited,

        /// <summary>FirstPoint</summary>
        FirstPoint,

        /// <summary>LeftButtonDown</summary>
        LeftButtonDown,

        /// <summary>LeftButtonUp</summary>
        LeftButtonUp,

        /// <summary>Menu</summary>
        Menu,

        /// <summary>MiddlePoint</summary>
        MiddlePoint,

        /// <summary>Mouse</summary>
        Mouse,

        /// <summary>MouseDoubleClick</summary>
        MouseDoubleClick,

        /// <summary>MouseMove</summary>
        MouseMove,

        /// <summary>MouseWheelDown</summary>
        MouseWheelDown,

        /// <summary>RemoveOneStep</summary>
        RemoveOneStep,

        /// <summary>RightButtonDown</summary>
        RightButtonDown,

        /// <summary>RightButtonUp</summary>
        RightButtonUp,

        /// <summary>TouchDown</summary>
        TouchDown,

        /// <summary>TouchMove</summary>
        TouchMove,

        /// <summary>WheelMove</summary>
        WheelMove,

        /// <summary>Same as LeftButtonDown.</summary>
        Click = LeftButtonDown,

        /// <summary>Same as LeftButtonDown.</summary>
        DOWN = LeftButtonDown,

        /// <summary>Same as LeftButtonDown.</summary>
        FirstActiveClick = LeftButtonDown,

        /// <summary>Same as LeftButtonDown.</summary>
        MouseLeftBtnDown = LeftButtonDown,

        /// <summary>Same as LeftButtonDown.</summary>
        New = LeftButtonDown,

        /// <summary>Same as LeftButtonDown.</summary>
        Press = LeftButtonDown,

        /// <summary>Same as LeftButtonDown.</summary>
        SingleClick = LeftButtonDown,

        /// <summary>Same as LeftButtonUp.</summary>
        LeftUp = LeftButtonUp,

        /// <summary>Same as LeftButtonUp.</summary>
        Mouse_LeftUp = LeftButtonUp,

        /// <summary>Same as LeftButtonUp.</summary>
        UP = LeftButtonUp,

        /// <summary>Same as MouseMove.</summary>
        Free = MouseMove,

        /// <summary>Same as MouseMove.</summary>
        LeftMove = MouseMove,

        /// <summary>Same as MouseMove.</summary>
        Mouse_Move = MouseMove,

        /// <summary>Same as MouseMove.</summary>
        MOVE = MouseMove,

        /// <summary>Same as MouseMove.</summary>
        Move = MouseMove,

        /// <summary>Same as RightButtonDown.</summary>
        MouseRightClick = RightButtonDown,

        /// <summary>Same as RightButtonDown.</summary>
        MouseRightDown = RightButtonDown,

        /// <summary>Same as RightButtonDown.</summary>
        RightClick = RightButtonDown,

        /// <summary>Same as RightButtonDown.</summary>
        RightDown = RightButtonDown,

        /// <summary>Same as RightButtonUp.</summary>
        MouseRightBtnUp = RightButtonUp,

        /// <summary>Same as WheelMove.</summary>
        MouseWheel = WheelMove,
    }
}
