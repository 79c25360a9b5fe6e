/*
 * Models SQL fragments that render themselves to text, passing every rendering and
 * value-formatting step to the processor held in QueryProcessor.Current. The abstract base sends
 * ToString through GetExpression and offers static formatting helpers. CompareExpression formats
 * its operands when it is constructed and stores the left and right sides as already rendered
 * strings. It asks the processor to assemble the final comparison only when GetExpression is
 * called.
 */
using System;
namespace Syvalio.QueryBuilder
{
  public abstract class Expression : ICloneable
  {
    public const string NullString = "NULL";

    public abstract string GetExpression();

    public override string ToString()
    {
      return GetExpression();
    }

    public static string GetStringValue(object expression)
    {
      return QueryProcessor.Current.GetExpressionStringValue(expression);
    }
    public static string GetStringValue(object expression, bool escapeString)
    {
      return QueryProcessor.Current.GetExpressionStringValue(expression, escapeString);
    }
    public static string GetStringValue(object expression, ExpressionType expressionType)
    {
      return QueryProcessor.Current.GetExpressionStringValue(expression, expressionType);
    }

    public abstract object Clone();
  }

  /// <summary>
  /// Holds a comparison as pre-rendered operand strings plus an operator. The left side stays null
  /// when the object is built from the operator-only constructors or is given a null left operand.
  /// </summary>
  public class CompareExpression : Expression
  {
    private string leftExpression;
    private SqlOperator compareOperation;
    private string rightExpression;

    /// <summary>
    /// Passes Complex, so no type guessing happens through this constructor; only an explicit
    /// Unknown turns on the guess below.
    /// </summary>
    public CompareExpression(object leftExpression, SqlOperator compareOperation, object rightExpression)
      : this(leftExpression, compareOperation, rightExpression, ExpressionType.Complex)
    {
    }
    public CompareExpression(object leftExpression, SqlOperator compareOperation, object rightExpression, ExpressionType rightExpressionType)
    {
      if (leftExpression != null)
        this.leftExpression = QueryProcessor.Current.GetExpressionStringValue(leftExpression);

      this.compareOperation = compareOperation;

      if (rightExpressionType == ExpressionType.Unknown) // Let's see if we can guess
      {
        ExpressionType operatorExpressionType = QueryProcessor.Current.GetOperatorExpressionType(compareOperation);

        // Process strings as primitives only if there is no defined operator expression type
        // If it's say Between, we need it to be processes as ExpressionType.Complex even if we are given a string
        // bacause the 'AND' MUST NOT be escaped in a BETWEEN expression
        if (operatorExpressionType == ExpressionType.Unknown || operatorExpressionType == ExpressionType.Primitive)
        {
          string stringObject = rightExpression as string;
          if (stringObject != null)
            rightExpressionType = QueryProcessor.Current.GetBestMatchedExpressionType(stringObject);

          // Reached when the right operand is not a string or the processor found no match, so the
          // operator's own type (Unknown or Primitive here) is used instead. When the operator has
          // any other type, Unknown is passed on unchanged.
          if (rightExpressionType == ExpressionType.Unknown)
            rightExpressionType = operatorExpressionType;
        }
      }

      this.rightExpression = QueryProcessor.Current.GetExpressionStringValue(rightExpression, rightExpressionType);
    }

    public CompareExpression(SqlOperator compareOperation, object rightExpression)
      : this(compareOperation, rightExpression, ExpressionType.Complex)
    {
    }
    public CompareExpression(SqlOperator compareOperation, object rightExpression, ExpressionType rightExpressionType)
    {
      this.compareOperation = compareOperation;
      this.rightExpression = QueryProcessor.Current.GetExpressionStringValue(rightExpression, rightExpressionType);
    }

    public string LeftExpression
    {
      get { return leftExpression; }
      set { leftExpression = value; }
    }

    public string RightExpression
    {
      get { return rightExpression; }
      set { rightExpression = value; }
    }

    public SqlOperator CompareOperation
    {
      get { return compareOperation; }
      set { compareOperation = value; }
    }

    public override string GetExpression()
    {
      return QueryProcessor.Current.Process(this);
    }

    /// <summary>
    /// The stored strings are already rendered, so they go back through the three-argument
    /// constructor, which formats them again with Complex as the right-hand type.
    /// </summary>
    public override object Clone()
    {
      return new CompareExpression(this.leftExpression, this.compareOperation, this.rightExpression);
    }
  }
}
