/*
 * Describes one body pattern by name, category and image path, and supplies its image lazily. A
 * preloaded image passed to the constructor is used as is; otherwise the first read of ImageSource
 * asks the registered body pattern service to load the image from the path and caches it.
 */
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.BodyPatternModule
{
    public class BodyPatternInfo
    {
        public string ImagePath { get; private set; }

        ImageSource _imageSource;

        public ImageSource ImageSource
        {
            get
            {
                // A null result from the service is not cached, so a later read asks the service
                // again.
                return _imageSource ?? (_imageSource = LoadImage(ImagePath));
            }
        }


        public string Name
        {
            get;
            set;
        }

        public string Category
        {
            get;
            private set;
        }

        public BodyPatternInfo(string name, string category, string imagePath, ImageSource imageSource = null)
        {
            ImagePath = imagePath;
            Name = name;
            Category = category;

            _imageSource = imageSource;
        }

        #region Helper

        private static ImageSource LoadImage(string relativePath)
        {
            var service = ServiceManager.Instance.GetService<IBodyPatternService>();

            return service.GetBodyPatternImage(relativePath);
        }

        #endregion
    }

}
