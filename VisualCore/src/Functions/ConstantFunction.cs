/*
 * Supplies a function whose value never changes, plus a factory that hands out one shared instance
 * of it.
 */
using Microsoft.Xna.Framework;

namespace VisualCore.Functions
{
    public class ConstantFunction : Function
    {
        public float Value { get; private set; }

        public ConstantFunction(float value)
        {
            // The stored value is the argument times RenderUtilities.TileSize; if that size were
            // 32, passing 1.5 would store 48.
            Value = value * RenderUtilities.TileSize;
        }

        public override float GetValue(float originalValue, double time)
        {
            // Ignores both the incoming value and the time.
            return Value;
        }
    }

    public class ConstantFunctionFactory : FunctionFactory
    {
        float Value { set { this.value = value; } }

        public ConstantFunctionFactory(float value)
        {
            Value = value;
            // Built once here, so every GetFunction call returns this same instance.
            instance = new ConstantFunction(value);
        }

        public override Function GetFunction()
        {
            return instance;
        }

        ConstantFunction instance;
        float value;
    }
}
