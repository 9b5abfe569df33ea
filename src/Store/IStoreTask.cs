using System.Threading;
using Platform;

namespace Store
{
	/*
	 * Context Free Grammar for StoreService tasks
	 *
	 * Task -> Start | Validate | Catalog | Purchase | Fulfillment | 
	 * GetPendingPurchases | ConfirmPendingPurchase | UpdateTransactionId
	 * 
	 * Must be run start-to-finish (in that order). 
	 *
	 * Start -> Start_started Start_success
	 * Start -> Start_started Start_cancel
	 * Start -> Start_started Start_timeout
	 * Start -> Start_started Start_error
	 *
	 * Every call to a third party API that does not crash Unity must fire a timeout event.
	 * Validate -> Validate_timeout Validate_success
	 * Validate -> Validate_timeout Validate_cancel
	 * Validate -> Validate_timeout Validate_error
	 *
	 * Catalog -> Catalog_timeout Catalog_success
	 * Catalog -> Catalog_timeout Catalog_error
	 * Catalog -> Catalog_timeout Catalog_fetch_timeout
	 *
	 * Purchase -> Purchase_timeout Purchase_success
	 * Purchase -> Purchase_timeout Purchase_cancel
	 * Purchase -> Purchase_timeout Purchase_timeout
	 * Purchase -> Purchase_timeout Purchase_error
	 *
	 * Fulfillment -> Fulfillment_timeout Fulfillment_success
	 * Fulfillment -> Fulfillment_timeout Fulfillment_timeout
	 * Fulfillment -> Fulfillment_timeout Fulfillment_error
	 *
	 * PendingPurchases -> PendingPurchases_success PendingPurchases_Task*
	 * PendingPurchases_Task -> PendingPurchases_Check_timeout
	 *   | PendingPurchases_Fulfillment Fulfillment
	 *   | PendingPurchases_Consume PendingPurchases_Consume
	 * PendingPurchases_Fulfillment -> PendingPurchases_cancel | Fulfillment_success
	 * PendingPurchases_Fulfillment -> PendingPurchases_timeout | Fulfillment_timeout
	 * PendingPurchases_Fulfillment -> PendingPurchases_error | Fulfillment_error
	 *
	 * ConfirmPendingPurchase -> ConfirmPendingPurchase PendingPurchases_Fulfillment
	 * ConfirmPendingPurchase -> ConfirmPendingPurchase_cancel
	 *
	 * UpdateTransactionId -> UpdateTransactionId
	 * 
	 * Errata:
	 * Start_error & Start_cancel may return true without worry
	 * because nothing has happened yet.
	 * Fulfillment_* may be sent multiple times for different transactions
	 */
	internal interface IStoreTask
	{
		//A task is where the meat goes. This function must return the result of a task to another thread.
		void Start(EventWaitHandle a_finished);
		//By default, the StoreService calls Execute on the main thread.
		//All calls not finished by the end of this function will have their system:task unfinished events triggered.
		void Execute();
		//Callback is for task-specific post-third party calls, if needed (like in PendingPurchases).
		void Callback();
	}
}
