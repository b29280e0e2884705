/*
 * Carries the facts about one document that price rules are evaluated against: partner, object and
 * user identifiers with their group codes, a date, several money sums, the operation type, row
 * flags and the list of goods rows. Clear puts every field back to a value callers read as
 * unknown. The constructor relies on Clear after it creates the rows list. SumGoodQtty reads that
 * list to total the quantity of one good.
 */
using System;

namespace PriceRules.Telbebex.Operations.PriceRules
{
    // Holds input parameters for rule evaluation
    // MUST provide all ways to set themselves to unknown!
    public class PriceRuleParameter
    {
        #region myProperties
        private int m_partnerID;

        public int PartnerID
        {
            get { return m_partnerID; }
            set { m_partnerID = value; }
        }

        private string m_partnerGroupCode;
        public string PartnerGroupCode
        {
            get { return m_partnerGroupCode; }
            set { m_partnerGroupCode = value; }
        }

        private int m_objectID;
        public int ObjectID
        {
            get { return m_objectID; }
            set { m_objectID = value; }
        }

        private string m_objectGroupCode;
        public string ObjectGroupCode
        {
            get { return m_objectGroupCode; }
            set { m_objectGroupCode = value; }
        }

        private int m_userID;
        public int UserID
        {
            get { return m_userID; }
            set { m_userID = value; }
        }

        private string m_userGroupCode;
        public string UserGroupCode
        {
            get { return m_userGroupCode; }
            set { m_userGroupCode = value; }
        }

        private DateTime m_date;
        public DateTime DateTime
        {
            get { return m_date; }
            set { m_date = value; }
        }

        /// <summary>
        /// Rows of the document, exposed through Goods. SumGoodQtty expects each entry to be a
        /// TRowData or null; any other type fails the cast there.
        /// </summary>
        private System.Collections.ArrayList m_arrRows;

        private double m_documentSum;
        public double DocumentSum
        {
            get { return m_documentSum; }
            set { m_documentSum = value; }
        }

        private double m_turnoverSum;
        public double TurnoverSum
        {
            get { return m_turnoverSum; }
            set { m_turnoverSum = value; }
        }

        private double m_paymentSum;
        public double PaymentSum
        {
            get { return m_paymentSum; }
            set { m_paymentSum = value; }
        }

        /// <summary>
        /// The setter keeps the caller's list itself, so a later Clear empties that same list. It
        /// must not be null when Clear or SumGoodQtty runs.
        /// </summary>
        public System.Collections.ArrayList Goods
        {
            get { return m_arrRows; }
            set { m_arrRows = value; }
        }

        private double m_unpaidDocumentsSum;
        public double UnpaidDocumentsSum
        {
            get { return m_unpaidDocumentsSum; }
            set { m_unpaidDocumentsSum = value; }
        }

        private TOperType m_operType;
        public TOperType OperType
        {
            get { return m_operType; }
            set { m_operType = value; }
        }

        private double m_monthTurnoverSum;
        public double MonthTurnoverSum
        {
            get { return m_monthTurnoverSum; }
            set { m_monthTurnoverSum = value; }
        }

        private bool m_duplicatedRows;
        public bool DuplicatedRows
        {
            get { return m_duplicatedRows; }
            set { m_duplicatedRows = value; }
        }

        private bool m_insufficientQtty;
        public bool InsufficientQtty
        {
            get { return m_insufficientQtty; }
            set { m_insufficientQtty = value; }
        }

        private bool m_lossPrice;
        public bool LossPrice
        {
            get { return m_lossPrice; }
            set { m_lossPrice = value; }
        }

        private double m_advancePaymentBalance;
        public double AdvancePaymentBalance
        {
            get { return m_advancePaymentBalance; }
            set { m_advancePaymentBalance = value; }
        }

        private double m_advancePaymentBalanceInObject;
        public double AdvancePaymentBalanceInObject
        {
            get { return m_advancePaymentBalanceInObject; }
            set { m_advancePaymentBalanceInObject = value; }
        }

        private double m_paymentTransaction;
        public double PaymentTransaction
        {
            get { return m_paymentTransaction; }
            set { m_paymentTransaction = value; }
        }
        #endregion

        public PriceRuleParameter()
        {
            // The list must exist before Clear is called, because Clear empties it in place rather
            // than allocating a new one.
            m_arrRows = new System.Collections.ArrayList();
            Clear();
        }

        /// <summary>
        /// Resets each field to its unknown marker: 0 for IDs, an empty string for group codes,
        /// DateTime.MinValue for the date, double.MinValue for the document, turnover, payment and
        /// unpaid sums, and TOperType.NonValid for the operation. The rows list is emptied, not
        /// replaced.
        /// </summary>
        public void Clear()
        {
            this.m_partnerID = 0;
            this.m_partnerGroupCode = "";
            this.m_objectID = 0;
            this.m_objectGroupCode = "";
            this.m_userID = 0;
            this.m_userGroupCode = "";
            this.m_date = DateTime.MinValue;
            this.m_arrRows.Clear();
            this.m_documentSum = double.MinValue;
            this.m_turnoverSum = double.MinValue;
            this.m_paymentSum = double.MinValue;
            this.m_unpaidDocumentsSum = double.MinValue;
            this.m_operType = TOperType.NonValid;
            // From here down the resets use 0 or false, not double.MinValue. For these fields an
            // unset value therefore looks the same as a real zero or false.
            this.m_monthTurnoverSum = 0;
            this.m_duplicatedRows = false;
            this.m_insufficientQtty = false;
            this.m_lossPrice = false;
            this.m_advancePaymentBalance = 0;
            this.m_advancePaymentBalanceInObject = 0;
            this.m_paymentTransaction = 0;
        }

        /// <summary>
        /// Adds up Qtty over every row whose GoodID equals iID, so a good spread across several
        /// rows is totalled. With no match or no rows it returns 0.0. For rows (GoodID 5, Qtty
        /// 2.0), (7, 1.0) and (5, 3.5), SumGoodQtty(5) gives 5.5.
        /// </summary>
        public double SumGoodQtty(int iID)
        {
            double d = 0.0;

            foreach (object item in m_arrRows)
            {
                // A null entry becomes a default row and is compared like any other row.
                TRowData rowX = item == null ? default(TRowData) : (TRowData)item;
                if (rowX.GoodID == iID)
                {
                    d = d + rowX.Qtty;
                }
            }

            return d;
        }
    }
}
