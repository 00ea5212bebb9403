/*
 * Wraps a single MySqlConnection used by every method. Connection must run first: it creates and
 * opens the connection and sets long network timeouts for the session. The other methods run SQL
 * text or a stored procedure on that connection. ExecuteQuery is the only method that reopens a
 * closed connection and decides per statement whether to commit. Form1 calls Connection once at
 * startup and ExecuteQuery once per record.
 */
using System;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySql.Data.Types;

namespace STN7
{
	/// <summary>
	/// Summary description for Mysqlutils.
	/// </summary>
	/// 
	class Mysqlutils
	{
		/// <summary>
		/// con stays null until Connection runs, so calling any other method earlier throws.
		/// </summary>
		private string ConnectionString = "Server=localhost;Database=db1;Uid=root;Pwd=YOUR_PASSWORD;";
		 private MySqlConnection con;

		#region ***Connection***
		public void Connection()
		{
			con=new MySqlConnection();
            con.ConnectionString = ConnectionString;
			con.Open();
			// Sends both statements in one command, setting the session's net write and read
			// timeouts to 99999 seconds.
			using (MySqlCommand cmd = new MySqlCommand("set net_write_timeout=99999; set net_read_timeout=99999", con))
			{
				cmd.ExecuteNonQuery();
			}
		}
		#endregion

		#region ***ConnectionClose()***
		public void ConnectionClose()
		{
			con.Close();
		}
		#endregion

		#region ***InsertRecord()***
		/// <summary>
		/// Any exception is caught and discarded, so the method returns normally whether or not the
		/// statement ran.
		/// </summary>
		public void InsertRecord(string sql)
		{
			try
			{
				MySqlCommand cmd3 = con.CreateCommand();
				cmd3.CommandText =  sql;
				cmd3.ExecuteNonQuery();
			}
			catch(Exception) //error to insert record
			{
			}
		}
		#endregion

		#region***Getsequencenumber
		public string Getsequencenumber(string autot,string mSPName)
		{
			MySqlCommand cmd = new MySqlCommand();
			cmd.Connection = con;
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.CommandText = "GENERATE_NEWCODE";
			cmd.Parameters.Add(new MySqlParameter("@fromname", MySqlDbType.VarChar, 50)).Value = autot;
			cmd.Parameters["@fromname"].Direction = ParameterDirection.Input;

			cmd.Parameters.Add(new MySqlParameter("@B", MySqlDbType.VarChar, 50));
			cmd.Parameters["@B"].Direction = ParameterDirection.Output;

			cmd.ExecuteNonQuery();

			string val = cmd.Parameters["@B"].Value.ToString();
			return val;
		}
		#endregion

		#region ***ExecuteQuery()***
		/// <summary>
		/// mSPName carries plain SQL text. The statement runs inside a ReadCommitted transaction.
		/// </summary>
		public int ExecuteQuery(string mSPName)
		{
			MySqlTransaction objTrans = null;
			try
			{
				MySqlCommand cmd = new MySqlCommand();
				int rw;

				// Only the Closed state triggers a reconnect through Connection.
				if (con.State == ConnectionState.Closed)
				{
					Connection();
				}

				objTrans = con.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
				cmd.Transaction=objTrans;
				cmd.Connection=con;
  
				cmd.CommandType=CommandType.Text;
				cmd.CommandText=mSPName;
				rw=cmd.ExecuteNonQuery();

				// Example: an insert of one row commits and returns 1; a statement affecting 0
				// rows is rolled back and returns 0.
				if(rw>0)
				{
					objTrans.Commit();
				}
				else
				{
					objTrans.Rollback();
				}

				return rw;
			}
		
			catch (Exception ex)
			{
				// Errors roll back an open transaction, are shown in a message box and return -1,
				// so the caller treats the part as failed.
				if (objTrans != null)
				{
					objTrans.Dispose();
				}
				MessageBox.Show(ex.ToString());
				return -1;
			}
			
		}
		#endregion

		#region ***ExecutebulkQuery()***
		/// <summary>
		/// Runs each non-null string in order on one command inside one transaction. Returns 1
		/// after commit, or -1 after rolling back on the first error.
		/// </summary>
		public int ExecutebulkQuery(string[] mSPName,int NOOFQUERY)
		{
			MySqlCommand cmd = new MySqlCommand();
			// The transaction begins outside the try, so a failure here reaches the caller.
			MySqlTransaction objTrans = con.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
      
			try
			{
				cmd.Transaction=objTrans;
				cmd.Connection=con;
				cmd.CommandType=CommandType.Text;

				for(int i=0; i<mSPName.Length; i++)
				{
					string s1 =mSPName[i];
					if(s1 != null)
					{
						cmd.CommandText = s1;
						int rw = cmd.ExecuteNonQuery();
					}
				}
				objTrans.Commit();
				return 1;
			}
		
			catch (Exception) // error to execute the query
			{
				objTrans.Rollback();
				return -1;
			}
		}
		#endregion

		#region ***GetData()***
		/// <summary>
		/// Fills and returns a DataSet with the query's result sets; errors are rethrown.
		/// </summary>
		public DataSet GetData(string sPName)
		{
			MySqlDataAdapter da=new MySqlDataAdapter();
			try
			{
				da.SelectCommand =new MySqlCommand(sPName,con);
				DataSet ds=new DataSet();
				da.Fill(ds);
				return ds;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		#endregion

		#region ***GetSingleValue()***
		/// <summary>
		/// Returns the first column of the first row as a string; a query that returns no rows
		/// gives a null scalar, and the ToString call then throws.
		/// </summary>
		public string GetSingleValue(string sPName)
		{
			try
			{
				MySqlCommand cmd = new MySqlCommand();
				cmd.Connection = con;
				cmd.CommandType=CommandType.Text;
				cmd.CommandText = sPName;
				string Value=cmd.ExecuteScalar().ToString();
				return Value;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		#endregion

	
	}
}
