namespace Alsaren.Modules.RenderModule
{
    /// <summary>
    /// What the pointer did: the render host reports each mouse, touch or menu action on a visual area with one of these.
    /// </summary>
    public enum PointAction
    {
        /// <summary>None</summary>
        None,

        /// <summary>Active</summary>
        Active,

        /// <summary>ActiveButtonDown</summary>
        ActiveButtonDown,

        /// <summary>Click</summary>
        Click,

        /// <summary>ContextMenuClicked</summary>
        ContextMenuClicked,

        /// <summary>Cop</summary>
        Cop,

        /// <summary>DOWN</summary>
        DOWN,

        /// <summary>Exited</summary>
        Exited,

        /// <summary>FirstActiveClick</summary>
        FirstActiveClick,

        /// <summary>FirstPoint</summary>
        FirstPoint,

        /// <summary>Free</summary>
        Free,

        /// <summary>LeftButtonDown</summary>
        LeftButtonDown,

        /// <summary>LeftButtonUp</summary>
        LeftButtonUp,

        /// <summary>LeftMove</summary>
        LeftMove,

        /// <summary>LeftUp</summary>
        LeftUp,

        /// <summary>MOVE</summary>
        MOVE,

        /// <summary>Menu</summary>
        Menu,

        /// <summary>MiddlePoint</summary>
        MiddlePoint,

        /// <summary>Mouse</summary>
        Mouse,

        /// <summary>MouseDoubleClick</summary>
        MouseDoubleClick,

        /// <summary>MouseLeftBtnDown</summary>
        MouseLeftBtnDown,

        /// <summary>Mouse_Move</summary>
        Mouse_Move,

        /// <summary>Mouse_LeftUp</summary>
        Mouse_LeftUp,

        /// <summary>MouseMove</summary>
        MouseMove,

        /// <summary>MouseRightBtnUp</summary>
        MouseRightBtnUp,

        /// <summary>MouseRightClick</summary>
        MouseRightClick,

        /// <summary>MouseRightDown</summary>
        MouseRightDown,

        /// <summary>MouseWheel</summary>
        MouseWheel,

        /// <summary>MouseWheelDown</summary>
        MouseWheelDown,

        /// <summary>Move</summary>
        Move,

        /// <summary>New</summary>
        New,

        /// <summary>Press</summary>
        Press,

        /// <summary>RemoveOneStep</summary>
        RemoveOneStep,

        /// <summary>RightButtonDown</summary>
        RightButtonDown,

        /// <summary>RightButtonUp</summary>
        RightButtonUp,

        /// <summary>RightClick</summary>
        RightClick,

        /// <summary>RightDown</summary>
        RightDown,

        /// <summary>SingleClick</summary>
        SingleClick,

        /// <summary>TouchDown</summary>
        TouchDown,

        /// <summary>TouchMove</summary>
        TouchMove,

        /// <summary>UP</summary>
        UP,

        /// <summary>WheelMove</summary>
        WheelMove,
    }
}
