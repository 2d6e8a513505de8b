/*
 * Parses a "transactions" list into records holding an id, a state, an operation id and two
 * strings that are kept unparsed. If the list is missing, or any element fails to read, the method
 * reports through Assert.Throw and returns null. One bad transaction therefore drops the whole
 * batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class TransactionsParsingItem
{
    public class TransactionsInfo
    {
        public int m_transactionID;
        public int m_transactionState;
        public int m_operationID;
        public string m_dataJson = string.Empty;
        public string m_operationResult = string.Empty;
    }

    public List<TransactionsInfo> m_transactions = new List<TransactionsInfo>();

    public static TransactionsParsingItem CreateFromDictionary(IDictionary ht)
    {
        var obj = new TransactionsParsingItem();
        IList transactions;
        try
        {
            transactions = ht.GetList("transactions");
        }
        catch (Exception ex)
        {
            Assert.Throw("IncompleteTransactionsItem.CreateFromDictionary. Exception: " + ex.Message);
            return null;
        }
        // Each element must be an IDictionary; the foreach cast happens outside the inner try.
        foreach (IDictionary transaction in transactions)
        {
            try
            {
                TransactionsInfo inf = new TransactionsInfo();
                inf.m_transactionID = transaction.GetInt("transaction_id");
                inf.m_transactionState = transaction.GetInt("transaction_state");
                inf.m_operationID = transaction.GetInt("operation_id");
                // data_json is kept as raw text and not parsed here.
                inf.m_dataJson = transaction.GetString("data_json");
                inf.m_operationResult = transaction.GetString("operation_result");

                obj.m_transactions.Add(inf);
            }
            catch (Exception ex)
            {
                Assert.Throw("TransactionsParsingItem.CreateFromDictionary. Exception: " + ex.Message);
                return null;
            }
        }
        return obj;
    }
}
