using System.Xml.Serialization;

namespace Solsanex.MMS.MM7
{
    /// <summary>
    /// Ошибка со стороны MMS-VASP
    /// </summary>
	public class VASPErrorResponse : GenericErrorResponse
	{
        /// <summary>Создает новый экземпляр объекта <see cref="VASPErrorResponse"/></summary>
        public VASPErrorResponse()
		{
		}

        /// <summary>Создает новый экземпляр объекта <see cref="VASPErrorResponse"/></summary>
        /// <param name="version">Версия спецификации MM7</param>
        /// <param name="transactionId">Идентификатор транзакции</param>
        /// <param name="code">Код ошибки</param>
        /// <param name="details">Описание ошибки</param>
        public VASPErrorResponse(string version, string transactionId, int code, string details = null)
		{
            // Version and transaction ID are taken as given so the error answers the same
            // transaction as the request.
            MM7Version    = version;
            TransactionID = transactionId;
            // A new status is built from the numeric code, with details left null when omitted.
            Status        = new ResponseStatus(code, details);
		}

        /// <summary>Создает новый экземпляр объекта <see cref="VASPErrorResponse"/></summary>
        /// <param name="req">Базовый класс запроса</param>
        /// <param name="status">Объект статуса запроса</param>
        public VASPErrorResponse(GenericRequest req, ResponseStatus status)
		{
            // Copies version and transaction ID from the failed request; req must not be null.
            MM7Version    = req.MM7Version;
            TransactionID = req.TransactionID;
            // The caller's status object is stored as is, not rebuilt from a code.
            Status = status;
		}

        /// <summary>Создает новый экземпляр объекта <see cref="VASPErrorResponse"/></summary>
        /// <param name="req">Базовый класс запроса</param>
        /// <param name="code">Код ошибки</param>
        /// <param name="details">Описание ошибки</param>
        public VASPErrorResponse(GenericRequest req, int code, string details = null)
		{
            // Same pairing as above; only the status is built here from code and details.
            MM7Version    = req.MM7Version;
            TransactionID = req.TransactionID;
            Status = new ResponseStatus(code, details);
		}
	}
}
