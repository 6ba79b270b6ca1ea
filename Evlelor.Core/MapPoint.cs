/*
 * Map location with longitude, latitude and three annotation texts. The full constructor takes
 * longitude before latitude, so callers must pass the arguments in that order.
 */
namespace Evlelor.Core
{
    public class MapPoint
    {
        public MapPoint()
        {
        }

        public MapPoint(double locationLongitude, double locationLatitude, 
            string locationAnnotationTitle, 
            string locationAnnotationSubtitle, string locationAnnotation)
        {
            this.LocationLongitude = locationLongitude;
            this.LocationLatitude = locationLatitude;
            this.LocationAnnotationTitle = locationAnnotationTitle;
            this.LocationAnnotationSubtitle = locationAnnotationSubtitle;
            this.LocationAnnotation = locationAnnotation;
        }

        public double LocationLongitude { get; set; }

        public double LocationLatitude { get; set; }

        public string LocationAnnotationTitle { get; set; }

        public string LocationAnnotationSubtitle { get; set; }

        public string LocationAnnotation { get; set; }
    }
}
