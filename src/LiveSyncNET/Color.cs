/*
 * Wraps a native color built from a float list, from float or byte components, from a packed
 * 0xAARRGGBB value or from another native color. Each constructor allocates native storage with
 * NewN, initializes it through an init overload, and calls DeleteN if init throws, so a failed
 * init does not leave the allocation behind. Component and Argb accessors read and write the
 * native object directly and fall back to 0 once the pointer is null. Explicit conversions turn a
 * color into a packed uint, a float list or a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LiveSyncNET
{
    public sealed unsafe class Color : IDisposable
    {
        // Wrapper of a native color object
        internal LiveSync.Color* color;

        /// <summary>
        /// Constructs a copy of the input color representation; does not pass on ownership
        /// of the color object to the C# wrapper.
        /// </summary>
        /// <param name="rgba">A four-element list of floats - red, green, blue, and alpha components of the color object</param>
        public Color(List<float> rgba)
        {
            // The field starts null, so if NewN returns null the wrapper behaves like a disposed
            // one and every accessor returns 0.
            color = null;
            float red = 0.0f;
            float green = 0.0f;
            float blue = 0.0f;
            // These defaults give opaque black: missing channels stay 0 and alpha stays 1. For
            // example, [0.5, 0.2] gives red 0.5, green 0.2, blue 0 and alpha 1.
            float alpha = 1.0f;
            // Chances are that we have here an invalid input array
            if (rgba != null)
            {
                // Each index is read only when the list is long enough, so short lists keep the
                // defaults and entries after the fourth are ignored.
                if (rgba.Count > 0)
                    red = rgba[0];
                if (rgba.Count > 1)
                    green = rgba[1];
                if (rgba.Count > 2)
                    blue = rgba[2];
                if (rgba.Count > 3)
                    alpha = rgba[3];
            }

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                // The field holds the pointer that init returns rather than raw_color itself.
                color = raw_color != null ? raw_color->init(red, green, blue, alpha) : null;
            }
            catch
            {
                // color was never assigned when init throws, so Dispose could not reach this
                // allocation; it has to be freed here before rethrowing.
                LiveSync.Color.DeleteN(raw_color);
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Constructs a color object as a copy of a uint32 argb representation
        /// </summary>
        /// <param name="argb">
        /// A 32-bit unsigned view of a argb color, format is
        /// 32-bit integer
        /// 0xaarrggbb
        /// Where a is alpha, r is red, g is green, b is blue, in that order
        /// and where the brackets refer to a byte.
        /// </param>
        public Color(UInt32 argb)
        {
            color = null;

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                // The packed value is passed to init unchanged; no byte unpacking happens on the
                // managed side.
                color = raw_color != null ? raw_color->init(argb) : null;
            }
            catch
            {
                LiveSync.Color.DeleteN(raw_color);
                throw;
            }
        }

        public Color(float red, float green, float blue, float alpha)
        {
            color = null;

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                color = raw_color != null ? raw_color->init(red, green, blue, alpha) : null;
            }
            catch
            {
                LiveSync.Color.DeleteN(raw_color);
                throw;
            }
        }

        public Color(float red, float green, float blue)
        {
            color = null;

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                // Alpha is fixed at 1.0f, so a color built from three floats is fully opaque.
                color = raw_color != null ? raw_color->init(red, green, blue, 1.0f) : null;
            }
            catch
            {
                LiveSync.Color.DeleteN(raw_color);
                throw;
            }
        }

        public Color(Byte red, Byte green, Byte blue, Byte alpha)
        {
            color = null;

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                color = raw_color != null ? raw_color->init(red, green, blue, alpha) : null;
            }
            catch
            {
                LiveSync.Color.DeleteN(raw_color);
                throw;
            }
        }

        public Color(Byte red, Byte green, Byte blue)
        {
            color = null;

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                // Alpha 255 is the byte form of full opacity and matches the 1.0f used by the
                // three-float constructor.
                color = raw_color != null ? raw_color->init(red, green, blue, 255) : null;
            }
            catch
            {
                LiveSync.Color.DeleteN(raw_color);
                throw;
            }
        }

        /// <summary>
        /// Copies the source's color value into a new allocation, so this wrapper owns its own copy
        /// and never frees src_color. src_color is read without a null check, so it must not be
        /// null.
        /// </summary>
        internal Color(LiveSync.Color* src_color)
        {
            color = null;

            // Allocate the color

            LiveSync.Color* raw_color = LiveSync.Color.NewN();
            try
            {
                // If init throws, the new allocation is freed, and src_color is untouched either
                // way.
                color = raw_color != null ? raw_color->init(src_color->native_color()) : null;
            }
            catch
            {
                LiveSync.Color.DeleteN(raw_color);
                throw;
            }
        }

        #region Disposable Pattern

        /// <summary>
        /// Deletes the native color and nulls the field, so later accessors return 0 and a repeated
        /// Dispose does nothing.
        /// </summary>
        private void DisposeUnmanaged(ref Color ref_source)
        {
            if (ref_source.color != null)
            {
                ref_source.color->delete();
            }
            ref_source.color = null;
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                Color final_ref = this;
                DisposeUnmanaged(ref final_ref);
            }
        }

        public void Dispose()
        {
            Color final_ref = this;
            DisposeUnmanaged(ref final_ref);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion

        #region Conversion Operators

        /// <summary>
        /// Extracts the argb representation from the color
        /// </summary>
        public static explicit operator UInt32(Color cl)
        {
            // A null color converts to 0, which in 0xAARRGGBB form is black with zero alpha.
            return cl != null ? cl.Argb : 0;
        }

        public static explicit operator List<float>(Color cl)
        {
            // A null color yields an empty list, which the list constructor turns back into opaque
            // black.
            List<float> result = new List<float>(4);

            if (cl != null)
            {
                // Adds red, green, blue, alpha in the order the list constructor reads them, so a
                // round trip through List<float> keeps all four values.
                result.Add(cl.Red);
                result.Add(cl.Green);
                result.Add(cl.Blue);
                result.Add(cl.Alpha);
            }

            return result;
        }

        public static explicit operator String(Color cl)
        {
            // A null color converts to an empty string; any other color gives the result of
            // ToString.
            return cl != null ? cl.ToString() : "";
        }

        #endregion

        #region Properties

        public float Red
        {
            get
            {
                float result;
                {
                    // A disposed color reads 0 on every channel, including alpha, unlike the list
                    // constructor, whose alpha default is 1.
                    if (color != null)
                        result = color->get_red_ps();
                    else
                        result = 0.0f;
                }
                // Keeps the wrapper reachable until after the native read has returned.
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Writes to a disposed color are dropped without an error.
                if (color != null)
                    color->set_red_ps(value);
                GC.KeepAlive(this);
            }
        }

        public float Green
        {
            get
            {
                float result;
                {
                    if (color != null)
                        result = color->get_green_ps();
                    else
                        result = 0.0f;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (color != null)
                    color->set_green_ps(value);
                GC.KeepAlive(this);
            }
        }

        public float Blue
        {
            get
            {
                float result;
                {
                    if (color != null)
                        result = color->get_blue_ps();
                    else
                        result = 0.0f;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (color != null)
                    color->set_blue_ps(value);
                GC.KeepAlive(this);
            }
        }

        public float Alpha
        {
            get
            {
                float result;
                {
                    if (color != null)
                        result = color->get_alpha_ps();
                    else
                        result = 0.0f;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (color != null)
                    color->set_alpha_ps(value);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Argb representation for the color,
        /// 
        /// format is
        /// 32-bit integer
        /// 0xaarrggbb
        /// Where a is alpha, r is red, g is green, b is blue, in that order
        /// and where the brackets refer to a byte.
        /// </summary>
        public UInt32 Argb
        {
            get
            {
                UInt32 result;
                {
                    // A disposed color reads 0 here, the same value the explicit UInt32 conversion
                    // gives for a null color.
                    if (color != null)
                        result = color->get_native_argb();
                    else
                        result = 0;
                }
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // As with the component setters, a write after Dispose is ignored.
                if (color != null)
                    color->set_native_argb(value);
                GC.KeepAlive(this);
            }
        }
        #endregion
    }
}
