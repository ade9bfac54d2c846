/*
 * Builds RestSharp requests of several kinds: plain ones, ones carrying a date range or a single
 * timestamp, JSON bodies, file uploads and form-encoded posts. Dates pass through
 * ConvertToNiceString, which sends midnight values as bare dates and other values in round-trip
 * form.
 */
using System;
using System.Globalization;
using RestSharp;
using Selnotor.DataModels.Models;

namespace Selnotor.WebBackend.Utils
{
    internal static class RequestHelper
    {
        /// <summary>
        /// Exact midnight in the value's own offset gives a date-only string: with offset zero the
        /// date followed by Z, otherwise the date followed by an offset such as +02:00. Any other
        /// time uses the round-trip "O" form. Ticks below one millisecond don't prevent the
        /// date-only form.
        /// </summary>
        private static string ConvertToNiceString(DateTimeOffset time)
        {
            string result;
            if (time.Hour == 0 &&
                time.Minute == 0 &&
                time.Second == 0 &&
                time.Millisecond == 0)
            {
                if (time.Offset == TimeSpan.Zero)
                {
                    result = time.ToString("yyyy-MM-dd'Z'", CultureInfo.InvariantCulture);
                }
                else
                {
                    result = time.ToString("yyyy-MM-ddzzz", CultureInfo.InvariantCulture);
                }
            }
            else
            {
                result = time.ToString("O");
            }
            return result;
        }

        public static RestRequest CreateRequest(string resource, Method method)
        {
            return new RestRequest(resource, method);
        }

        public static RestRequest CreateRequest(string resource, Method method, DateTimeOffset from, DateTimeOffset to)
        {
            RestRequest request = new RestRequest(resource, method);

            // GetOrPost parameters go into the query string for GET and into the form body for
            // POST. The header carries the UI culture name, such as de-DE.
            request.AddParameter("from", ConvertToNiceString(from));
            request.AddParameter("to", ConvertToNiceString(to));
            request.AddHeader("Accept-Language", CultureInfo.CurrentUICulture.Name);

            return request;
        }

        public static RestRequest CreateRequest(string resource, Method method, DateTimeOffset date)
        {
            RestRequest request = new RestRequest(resource, method);

            // Always a query parameter, whatever the method.
            request.AddQueryParameter("timestamp", ConvertToNiceString(date));

            return request;
        }

        public static RestRequest CreateMultiPartRequest(string resource, Method method, FileInformation information, byte[] data)
        {
            RestRequest request = new RestRequest(resource, method);

            request.AddJsonBody(information);
            // The file part is named by the Id string and carries the original file name and MIME
            // type next to the JSON metadata body.
            request.AddFile(information.Id.ToString(), data, information.OriginalFilename, information.MimeType);

            return request;
        }

        public static RestRequest CreateMultiPartRequest(string resource, Method method, Guid id, byte[] data)
        {
            RestRequest request = new RestRequest(resource, method);

            // The id serves as both the part name and the file name, with no content type given.
            request.AddFile(id.ToString(), data, id.ToString());

            return request;
        }

        public static RestRequest CreateRequest(string resource, Method method, object data)
        {
            RestRequest request = new RestRequest(resource, method);
            request.AddJsonBody(data);

            return request;
        }

        public static RestRequest CreatePostRequestXForm(string resource, object data)
        {
            RestRequest request = new RestRequest(resource, Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddObject(data);

            return request;
        }
    }
}
