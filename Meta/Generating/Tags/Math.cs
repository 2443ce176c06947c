/*
 * Evaluates an arithmetic expression taken from "expr" or from the default attribute. Placeholders
 * are first filled from the parent tag's current data, and the result is printed with an optional
 * numeric format. Any calculation or parse failure leaves 0.
 */
using System;
using Meta.Formatting;

namespace Meta.Generating.Tags
{
    /// <summary>
    /// 数学运算(+-*/)
    /// </summary>
    public class Math : Tag
    {

        public Math()
            : base()
        {

        }

        public Math(string expression)
            : base(expression)
        {

        }

        public Math(string att, string par)
            : base(att, par)
        {

        }

        public override string Render()
		{
			string expr = this.Attributes["expr"];
			if (string.IsNullOrEmpty(expr))
				expr = this.Attributes.GetDefaultAttribute;

			string format = this.Attributes["format"];


			if (Parent != null)
			{
				Tag parent = Parent as Tag;
				if (parent != null)
				{
					if (parent.CurrentData != null)
					{
						// Fills the expression from the parent's data only when the parent is a
						// Tag and holds data.
						expr = TypeFormatting.Format(parent.CurrentData, expr);
					}
				}
			}

			decimal result = 0;

			try
			{
				decimal.TryParse(StringHelper.ToString(Calculator.Calculate(expr)), out result);

			}
			catch { }

			// For example, format "0.00" with result 2.5 gives "2.50".
			if (!string.IsNullOrEmpty(format))
				return result.ToString(format);


			return result.ToString();
		}

		public override string RenderContents()
		{
			// Render produces all the output, so the contents stay empty.
			return "";
		}
	}
}
