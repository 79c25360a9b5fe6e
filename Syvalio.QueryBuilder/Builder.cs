/*
 * Abstract base requiring each builder to expose a read-write TableName.
 */
using System;

namespace Syvalio.QueryBuilder
{
	public abstract class Builder
	{
        public abstract String TableName { get; set; }
	}
}
