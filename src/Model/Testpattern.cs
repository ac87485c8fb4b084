/*
 * Declares testPattern, whose createTestPattern takes a pattern type, width and height.
 */
using System.Windows;

namespace XSpliteS.Model
{
    class testPattern
    {
        public testPattern()
        {

        }
        public void createTestPattern(int type, int width, int height)
        {

        }
    }
}
