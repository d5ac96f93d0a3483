using System;
using System.Collections.Generic;

namespace Velrorex.Velrorex_helper_classes
{
    /// <summary>
    /// Keeps the last actions of the add-in with their time, so that an error report can tell what
    /// led up to the error.
    /// </summary>
    class Breadcrumbs
    {
        private const int MaxCrumbs = 50;
        private static Queue<string> crumbs = new Queue<string>();

        public static void addCrumb(string crumb)
        {
            lock (crumbs)
            {
                crumbs.Enqueue(DateTime.Now.ToString("HH:mm:ss.fff") + " " + crumb);
                if (crumbs.Count > MaxCrumbs)
                    crumbs.Dequeue();
            }
        }

        /// <summary>
        /// The kept crumbs, oldest first, one a line.
        /// </summary>
        public static string getCrumbs()
        {
            lock (crumbs)
            {
                return string.Join("\n", crumbs);
            }
        }
    }
}
