/*
 * Controls the caliper, the render service's auxiliary line layer, by showing or hiding it and
 * setting whether its lines can move. Each method looks up IRenderService from ServiceManager on
 * every call. It does nothing at all when either the service or its AuxiliaryLineLayer is null, so
 * calling before rendering is set up is a silent no-op. No state is kept between calls.
 */
using Alsaren.Infrastructure;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule
{
    static class CaliperExtension
    {
        /// <summary>
        /// The vertical and horizontal flags are set independently; LockCaliper(false, true), for
        /// example, leaves only horizontal movement allowed.
        /// </summary>
        internal static void LockCaliper(bool verticalMoveable, bool horizontalMoveable)
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                var auxiliaryLineLayer = renderService.AuxiliaryLineLayer;
                if (auxiliaryLineLayer != null)
                {
                    auxiliaryLineLayer.AuxiliaryLineVerticalMoveable = verticalMoveable;
                    auxiliaryLineLayer.AuxiliaryLineHorizontalMoveable = horizontalMoveable;
                }
            }
        }

        internal static void HideCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                var auxiliaryLineLayer = renderService.AuxiliaryLineLayer;
                if (auxiliaryLineLayer != null)
                {
                    auxiliaryLineLayer.IsVisible = false;
                }
            }
        }

        internal static void ShowCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                var auxiliaryLineLayer = renderService.AuxiliaryLineLayer;
                if (auxiliaryLineLayer != null)
                {
                    auxiliaryLineLayer.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Equivalent to LockCaliper(true, true); visibility is left as it is.
        /// </summary>
        internal static void UnlockCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                var auxiliaryLineLayer = renderService.AuxiliaryLineLayer;
                if (auxiliaryLineLayer != null)
                {
                    auxiliaryLineLayer.AuxiliaryLineVerticalMoveable = true;
                    auxiliaryLineLayer.AuxiliaryLineHorizontalMoveable = true;
                }
            }
        }

        /// <summary>
        /// Same as UnlockCaliper plus ShowCaliper in one lookup, leaving both axes movable and the
        /// layer visible.
        /// </summary>
        internal static void ResetCaliper()
        {
            var renderService = ServiceManager.Instance.GetService<IRenderService>();
            if (renderService != null)
            {
                var auxiliaryLineLayer = renderService.AuxiliaryLineLayer;
                if (auxiliaryLineLayer != null)
                {
                    auxiliaryLineLayer.AuxiliaryLineVerticalMoveable = true;
                    auxiliaryLineLayer.AuxiliaryLineHorizontalMoveable = true;
                    auxiliaryLineLayer.IsVisible = true;
                }
            }
        }
    }
}
