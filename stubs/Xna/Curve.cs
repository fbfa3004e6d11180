// Part of the stand-in for XNA 3.1: Curve with keys kept sorted by position, Smooth tangents and
// XNA's Hermite evaluation (constant before the first and after the last key). Only the members
// ObroNex uses; not the rest of XNA's API (loop types, continuity, other tangent kinds).
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public enum CurveTangent
    {
        Smooth = 2
    }

    public class CurveKey
    {
        internal float Position;
        internal float Value;
        internal float TangentIn;
        internal float TangentOut;

        public CurveKey(float position, float value)
        {
            Position = position;
            Value = value;
        }
    }

    public class CurveKeyCollection
    {
        internal List<CurveKey> Items = new List<CurveKey>();

        /// Inserts the key after every key at the same or a lower position.
        public void Add(CurveKey item)
        {
            int index = Items.Count;
            while (index > 0 && Items[index - 1].Position > item.Position)
            {
                index--;
            }
            Items.Insert(index, item);
        }
    }

    public class Curve
    {
        private CurveKeyCollection keys = new CurveKeyCollection();

        public CurveKeyCollection Keys
        {
            get { return keys; }
        }

        /// Smooth: both tangents take the slope between the two neighbours (a missing neighbour is the key
        /// itself), scaled to the length of the segment on their side.
        public void ComputeTangents(CurveTangent tangentType)
        {
            List<CurveKey> items = keys.Items;
            for (int i = 0; i < items.Count; i++)
            {
                CurveKey key = items[i];
                CurveKey previous = i > 0 ? items[i - 1] : key;
                CurveKey next = i < items.Count - 1 ? items[i + 1] : key;
                float span = next.Position - previous.Position;
                if (span < float.Epsilon)
                {
                    key.TangentIn = 0;
                    key.TangentOut = 0;
                }
                else
                {
                    float rise = next.Value - previous.Value;
                    key.TangentIn = rise * (key.Position - previous.Position) / span;
                    key.TangentOut = rise * (next.Position - key.Position) / span;
                }
            }
        }

        public float Evaluate(float position)
        {
            List<CurveKey> items = keys.Items;
            if (items.Count == 0)
            {
                return 0;
            }
            CurveKey first = items[0];
            CurveKey last = items[items.Count - 1];
            if (position <= first.Position)
            {
                return first.Value;
            }
            if (position >= last.Position)
            {
                return last.Value;
            }
            int index = 1;
            while (items[index].Position < position)
            {
                index++;
            }
            CurveKey k0 = items[index - 1];
            CurveKey k1 = items[index];
            float t = (position - k0.Position) / (k1.Position - k0.Position);
            float t2 = t * t;
            float t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.Value + (t3 - 2 * t2 + t) * k0.TangentOut
                 + (-2 * t3 + 3 * t2) * k1.Value + (t3 - t2) * k1.TangentIn;
        }
    }
}
