/*
 * Holds raw SQL text and returns it unchanged from GetExpression, with no call to the processor,
 * so no quoting or escaping is applied.
 */
namespace Syvalio.QueryBuilder
{
  public class StringExpression : Expression
  {
    private string expression;

    public StringExpression(string expression)
    {
      this.expression = expression;
    }

    public override object Clone()
    {
      return new StringExpression(this.Expression);
    }

    public string Expression
    {
      get { return expression; }
      set { expression = value; }
    }

    public override string GetExpression()
    {
      return expression;
    }
  }
}
