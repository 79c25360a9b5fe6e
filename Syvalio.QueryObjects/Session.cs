/*
 * Tracks one database connection through open, temporary disconnect and close, plus an optional
 * transaction. Connect creates a connection from QueryObjectsConfiguration when none is held, and
 * Open then opens it. Close and Disconnect either close a connection the session owns or hand a
 * caller's connection back and forget it. Closing an owned connection sets connectForNextOperation
 * so that GetConnection can reconnect later. Dispose closes an owned connection that is still
 * open, and implicit conversions let a DbConnection or DbTransaction stand wherever a Session is
 * expected.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Security.Permissions;
using Syvalio.QueryExecutor;

namespace Syvalio.QueryObjects
{
    /// <summary>
    /// Wraps one connection and an optional transaction. autoClose is true when the session must
    /// close the connection itself; a connection that was already open before the session opened it
    /// belongs to the caller.
    /// </summary>
    public class Session : IDisposable
    {
        private SessionFactory factory;
        private DbConnection connection;
        private DbTransaction transaction;

        /// <summary>
        /// True while the session is closed but can reconnect. CloseConnection and Reconnect set
        /// it; Connect, Close and Disconnect clear it. GetConnection uses it to choose between
        /// reconnecting and throwing.
        /// </summary>
        private bool connectForNextOperation;
		private bool autoClose;

        public DbConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;
            }
        }

        public DbTransaction Transaction
        {
            get
            {
                return transaction;
            }
            set
            {
                transaction = value;
            }
        }

        public SessionFactory Factory
        {
            get
            {
                return factory;
            }
            set
            {
                factory = value;
            }
        }        

        public bool IsOpen
        {
            get
            {
                if (connection == null)
                {
                    return false;
                }

                ConnectionState state = connection.State;
                if (state == ConnectionState.Open)
                {
                    return true;
                }
                return false;
            }
        }     
     
        public bool IsConnected
        {
            get
            {
                // A pending reconnect counts as connected. After Disconnect closes an owned
                // connection, IsConnected stays true while IsOpen is false.
                return (connection != null || connectForNextOperation);
            }
        }

        public bool IsInActiveTransaction
        {
            get
            {
                return (transaction != null);
            }
        }

        public Session()
        {
        }

        public Session(DbTransaction transaction)
        {
            // The connection comes from the transaction. autoClose stays false until Connect runs,
            // so Dispose leaves this connection open.
            this.Connection = transaction.Connection;
            this.Transaction = transaction;
        }

        public Session(DbConnection connection)
        {
            this.Connection = connection;
        }        

        public void Open()
        {
            // Connect runs first so that a session without a connection gets one. The connection
            // is then opened only if its State is not already Open.
            Connect();

            if (!IsOpen)
            {
                this.Connection.Open();
            }
        }

		public void Connect()
        {
			// Three cases. With no connection, a new one is created and owned. A caller's
			// connection that is already open stays the caller's. A caller's connection that is
			// still closed becomes owned, so new Session(closedConn).Open() makes Dispose close
			// closedConn later.
			if (connection == null)
			{
                connection = Database.CreateConnection(QueryObjectsConfiguration.ConnectionString);
				autoClose = true;
			}
			else if (connection.State == ConnectionState.Open && !autoClose)
			{
				// A connection that was open before the session opened it belongs to the caller and
				// is left open; one the session opened stays its own.
				autoClose = false;
			}
			else
			{
				autoClose = true;
			}

            // Running Connect settles any pending reconnect.
            connectForNextOperation = false;
        }

		public void Reconnect()
		{
			if (IsConnected)
			{
				// Reconnect is allowed only when no connection is held and no reconnect is
				// pending. That is the state after Close, or after Disconnect hands back a
				// caller's connection.
				throw new QueryObjectsException("session already connected");
			}

			connectForNextOperation = true;
			// The next connection counts as owned, because GetConnection will create it through
			// Connect while connection is null.
			autoClose = true;
		}

		public DbConnection Close()
		{
			if (connection == null)
			{
                connectForNextOperation = false;
                // With no connection, Close only cancels a pending reconnect, so calling it again
                // returns null without throwing.
                return null;
            }
			else
			{
				return Disconnect();
			}
		}

        public DbConnection Disconnect()
        {
            try
            {
                if (connectForNextOperation)
                { //connectForNextOperation is true when we've previously temporarily closed the connection
                    connectForNextOperation = false;
                    // A second Disconnect after an owned close cancels the pending reconnect and
                    // leaves the session fully closed.
                    return null;
                }
                else
                {
                    if (connection == null)
                    {
                        throw new QueryObjectsException("Session already disconnected");
                    }
                    DbConnection result = connection;

                    // An owned connection is closed and null is returned. A caller's connection is
                    // returned unclosed and forgotten, so the caller gets back exactly what it
                    // supplied.
                    if (autoClose)
                    {
                        CloseConnection();
                        return null;
                    }

                    connection = null;
                    return result;
                }
            }
            finally
            {
                if (IsInActiveTransaction)
                {
                }
            }
		}

		private void CloseConnection()
		{
			connection.Close();
			connection = null;
			// After closing, the session is ready to reconnect on the next GetConnection call.
			connectForNextOperation = true;
		}


        public IDbConnection GetConnection()
        {
            if (connection == null)
            {
                if (connectForNextOperation)
                {
                    // Connect only creates the connection; GetConnection returns it without
                    // opening it.
                    Connect();
                }
                else if (IsOpen)
                {
                    throw new QueryObjectsException("Session is currently disconnected");
                }
                else
                {
                    throw new QueryObjectsException("Session is closed");
                }
            }
            return connection;
        }

        public DbTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            transaction = this.Connection.BeginTransaction(isolationLevel);
            return this.Transaction;
        }

        public DbTransaction BeginTransaction()
        {
            if (!IsOpen)
            {
                // Call Open first. After only Connect, the connection is still closed and this
                // throws.
                throw new QueryObjectsException("Session must be opened before beginning a transaction");
            }

            transaction = this.Connection.BeginTransaction();
            return this.Transaction;
        }

        public void Commit()
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction not defined");
            }

            // The session is no longer in a transaction afterwards.
            transaction.Commit();
            transaction.Dispose();
            transaction = null;
        }

        public void RollBack()
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction not defined");
            }

            transaction.Rollback();
            // Clearing the field turns IsInActiveTransaction false, so a new transaction can be
            // begun.
            transaction = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Dispose disposes any transaction but keeps the reference. It closes the connection
            // only when the session owns it and it is not already closed; a caller's connection is
            // left as it was.
            if (transaction != null)
            {
                transaction.Dispose();
            }

            if (connection != null)
            {
                if (connection.State == ConnectionState.Closed)
                {
                    return;
                }

                if (autoClose)
                {
                    CloseConnection();
                }
            }

            
        }

        #endregion

		public static implicit operator Session(DbConnection connection)
		{
			// The new session does not own the connection until Connect or Open decides ownership.
			return new Session(connection);
		}

		public static implicit operator Session(DbTransaction transaction)
		{
			// Same result as the DbTransaction constructor: the connection is taken from the
			// transaction and both are held.
			Session session = new Session(transaction.Connection);
			session.Transaction = transaction;
			return session;
		}

		public static explicit operator DbConnection(Session session)
		{
			// Returns the held field as it is, which is null before Connect or after a Disconnect.
			return session.Connection;
		}

		public static explicit operator DbTransaction(Session session)
		{
			return session.Transaction;
		}
    }
}
