/*
 * Static helpers for whitespace checks, alpha changes, ground distance, area checks,
 * point-in-polygon tests, UI image hit positions and spaced random numbers. Most are independent.
 * The castle and danger-zone checks read scene state through StaticTagFinder.
 * GetRandomNumbersInRangeWithMinimumSpace draws sorted batches from GenerateNumbers until the
 * neighbours are spaced far enough apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRel
{
    public static class Tools
    {
        /// <summary>
        /// Returns true for null, empty and all-whitespace strings, and false at the first
        /// non-whitespace character.
        /// </summary>
        public static bool IsNullOrWhiteSpace(string value)
        {
            if (value != null)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    if (!Char.IsWhiteSpace(value[i]))
                        return false;
                }
            }
            return true;
        }
        
        public static Color UpdateAlpha(this Color color, float value)
        {
            // Alpha is clamped to 0..1, while the RGB channels are copied unchanged.
            value = Mathf.Clamp01(value);
            return new Color(color.r, color.g, color.b, value);
        }
        
        /// <summary>
        /// Measures distance on the ground plane: y is ignored and z is used as the second axis.
        /// Example: (0,5,0) to (3,-2,4) gives sqrt(9 + 16) = 5.
        /// </summary>
        public static float CalculateDistance(Vector3 start, Vector3 destination)
        {
            float x1 = start.x;
            float y1 = start.z;
            
            float x2 = destination.x;
            float y2 = destination.z;

            return Mathf.Sqrt(
                Mathf.Pow(x1 - x2, 2) + 
                Mathf.Pow(y1 - y2, 2));
        }

        public static bool IsPositionInsideCastle(this Vector3 position)
        {
            return StaticTagFinder.SplatMapManager.GetDistrictForPosition(position) == District.Castle;
        }
        
        public static bool IsPositionInsideDangerZone(Vector3 position)
        {
            MeshRenderer dangerZone = StaticTagFinder.InteractiveObjectManager.DangerZoneMesh;

            // Uses the mesh's world-space axis-aligned bounds, so the test is against a box rather
            // than the mesh shape.
            return dangerZone.bounds.Contains(position);
        }

        ////////////////////////////////////////////////////////////////////////////////
        /// Point in polygon test                                                     //
        ////////////////////////////////////////////////////////////////////////////////
        public static bool IsInPolygon(Vector2[] corners, Vector2 point)
        {
            // Even-odd ray casting. j trails i, so each pass tests the edge from corners[j] to
            // corners[i], starting with the closing edge from the last corner to the first.
            int j = corners.Length - 1;
            bool oddNodes = false;

            for (int i = 0; i < corners.Length; i++)
            {
                Vector2 p1 = corners[i];
                Vector2 p2 = corners[j];
                // The half-open y test counts a vertex on the ray for only one of its two edges.
                // It also skips horizontal edges, which avoids a zero divisor below.
                if (p1.y <= point.y && point.y < p2.y || p2.y <= point.y && point.y < p1.y)
                {
                    // Flips when the edge crosses the point's horizontal line to the right of the
                    // point; an odd number of crossings means inside. Example: square
                    // (0,0),(2,0),(2,2),(0,2) with point (1,1). Only the vertical edges qualify,
                    // crossing at x 0 and x 2, and only x 2 lies to the right, so the result is
                    // true.
                    if (point.x < (p2.x - p1.x) * (point.y - p1.y) / (p2.y - p1.y) + p1.x)
                        oddNodes = !oddNodes;
                }

                j = i;
            }

            return oddNodes;
        }

        ////////////////////////////////////////////////////////////////////////////////
        /// Method calculates if user clicked on a rectangle / object that we want to ///
        /// take into account. Method takes into account expanding of image, texture  ///
        /// cutting, depending if ratio and rectangle dimensions are similar or not.  ///
        /// Input: Unity UI Image                                                     ///
        /// Output: Position relative to image keeping in mind texture countint and   ///
        /// aspect ratio                                                              ///
        ////////////////////////////////////////////////////////////////////////////////
        
        public static bool GetPositionOnImage(Image uiImageObject, Vector2 screenPosition, out Vector2 ptLocationRelativeToImage)
        {
            // The output is zeroed first, so it is defined even when false is returned.
            ptLocationRelativeToImage = new Vector2();

            //Get Image recttransform from the Image class
            RectTransform recTransform = uiImageObject.GetComponent<RectTransform>();
            Vector2 localPos = new Vector2();
            // Converts given Vector2 to Vector2 keeping in mind rectangle coordinates, so given position
            // params are respective to a rectangle.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(recTransform, screenPosition, null, out localPos))
            {
                // This gets us coordinates for origin of a texture instead of center of the rectangle (pivot) by adding rect.x and rect.y
                Vector2 textureLocalPoint = new Vector2(localPos.x - recTransform.rect.x, localPos.y - recTransform.rect.y);
                Vector2 textureLocalPointAdj = new Vector2();

                // With preserveAspect the sprite is drawn letterboxed inside the rect, so the
                // point is measured against the area the sprite actually covers.
                if (uiImageObject.preserveAspect)
                {
                    float rectRatio = uiImageObject.sprite.rect.height / uiImageObject.sprite.rect.width;
                    float ratioRect = recTransform.rect.height / recTransform.rect.width;

                    Rect correctedRect = new Rect();
                    // The sprite's height/width is larger than the rect's, so the sprite fills the
                    // height and is narrowed. Example: a 200x100 rect with a square sprite gives
                    // adjWidth 100. With pivot x 0.5 the drawn area is (50, 0, 100, 100), and a
                    // point at local x 100 maps to 0.5.
                    if (rectRatio > ratioRect)
                    {
                        //rectangle aspect ratio is larger so X axis is getting cut!
                        float adjWidth = ratioRect / rectRatio * recTransform.rect.width;
                        float textureExpandWidthByAxisX = recTransform.rect.width - adjWidth;

                        correctedRect.Set(recTransform.pivot.x * textureExpandWidthByAxisX,
                            0,
                            recTransform.rect.height / rectRatio,
                            recTransform.rect.height);
                    }
                    else
                    {
                        // Here the sprite is relatively wider: it fills the width, has height
                        // rectRatio times the width, and is offset in y by pivot.y times the
                        // unused height.
                        float adjHeight = rectRatio / ratioRect * recTransform.rect.height;
                        float textureExpandHeightByAxisY = recTransform.rect.height - adjHeight;
                        correctedRect.Set(0,
                            recTransform.pivot.y * textureExpandHeightByAxisY,
                            recTransform.rect.width,
                            rectRatio * recTransform.rect.width);
                    }

                    // calculating exact position on texture taking into account the image aspect ratio.
                    textureLocalPointAdj.Set(textureLocalPoint.x - correctedRect.x, textureLocalPoint.y - correctedRect.y);
                    // This should produce values between {0,width} and {0,height}

                    ptLocationRelativeToImage.Set(textureLocalPointAdj.x / correctedRect.width,
                        textureLocalPointAdj.y / correctedRect.height);
                }
                else
                {
                    // image is not preserving their aspect. Aspect is ignored.
                    textureLocalPointAdj.Set(textureLocalPoint.x, textureLocalPoint.y);
                    
                    // Without aspect preservation the point is normalised over the whole rect,
                    // with 0 at the rect's minimum corner.
                    ptLocationRelativeToImage.x = textureLocalPointAdj.x / recTransform.rect.width;
                    ptLocationRelativeToImage.y = textureLocalPointAdj.y / recTransform.rect.height;
                }

                // True only means the screen point was mapped into the rect's plane; the result is
                // not range-checked.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns numbersCount ascending values in min..max inclusive. It retries up to 10000
        /// times for neighbours at least space apart, and if no try succeeds the last batch is
        /// returned anyway.
        /// </summary>
        public static List<int> GetRandomNumbersInRangeWithMinimumSpace(
            int numbersCount, int min, int max, int space)
        {
            // Integer division. When (max - min + space) / numbersCount is below 1, one batch is
            // returned without any spacing check. Example: 5 numbers in 0..2 with space 2 gives 4
            // / 5 = 0. A numbersCount of 0 throws DivideByZeroException.
            if ((max - min + space) / numbersCount < 1)
            {
                return GenerateNumbers(numbersCount, min, max);
            }
            
            const int TRIES_COUNT = 10000;
            List<int> numbers;

            var triesCount = 0;
            
            bool allInRangeWithSpace;

            do
            {
                allInRangeWithSpace = true;
                numbers = GenerateNumbers(numbersCount, min, max);

                // Only adjacent pairs need checking because the list is sorted.
                for (int i = 0; i < numbers.Count - 1; i++)
                {
                    if (numbers[i + 1] - numbers[i] < space)
                    {
                        allInRangeWithSpace = false;
                    }
                }

                triesCount++;
            } while (!allInRangeWithSpace && triesCount < TRIES_COUNT);
            
            return numbers;
        }

        private static List<int> GenerateNumbers(int numbersCount, int min, int max)
        {
            List<int> numbers = new List<int>();
            
            for (int i = 0; i < numbersCount; i++)
            {
                // The int overload of Random.Range excludes the upper bound, hence max + 1 to
                // include max. Duplicates are possible.
                numbers.Add(UnityEngine.Random.Range(min, max + 1));
            }

            numbers.Sort((x, y) => x - y);
            return numbers;

        }
    }
}
