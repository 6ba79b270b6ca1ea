/*
 * Assembles contact details from settings read with Constants.GetStringConstant. Text, phone and
 * email are copied as they are. Longitude and latitude are parsed to doubles, each on its own, so
 * a failure in one does not affect the other.
 */
using System;

namespace Evlelor.Core
{
    public class Contacts
    {
        public Contacts()
        {
        }

        public string Text { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public double LocationLongitude { get; set; }

        public double LocationLatitude { get; set; }

        public static Contacts GetFromFeed()
        {            
            Contacts contacts = new Contacts();
            contacts.Text = Constants.GetStringConstant("contactsPage");
            contacts.Phone = Constants.GetStringConstant("phoneForCall");
            contacts.Email = Constants.GetStringConstant("feedbackEmail");
            string locationLongitude = Constants.GetStringConstant("locationLongitude");
            // A missing or empty value leaves the coordinate at 0. A parse exception is printed
            // and also leaves 0.
            if (locationLongitude != null && locationLongitude != string.Empty)
            {
                try
                {
                    contacts.LocationLongitude = CoreUtility.GetDoubleFromString(locationLongitude);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
            string locationLatitude = Constants.GetStringConstant("locationLatitude");
            if (locationLatitude != null && locationLatitude != string.Empty)
            {
                try
                {
                    contacts.LocationLatitude = CoreUtility.GetDoubleFromString(locationLatitude);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine(e.StackTrace);
                }
            }
            return contacts;
        }
    }
}
