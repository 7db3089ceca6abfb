using System;
using System.Diagnostics;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Solsanex.SMPP.Common
{
	/// <summary>
	/// Provides data for the CertificateValidation event.
	/// </summary>
	public class CertificateValidationEventArgs : EventArgs
	{
		/// <summary>
		/// Hidden from the debugger so that only the properties below show up.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private X509Certificate certificate;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private X509Chain chain;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SslPolicyErrors sslPolicyErrors;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool accepted;

		/// <summary>
		/// Gets the certificate to be validated. 
		/// </summary>
		/// <value>
		/// X.509 certificate to be used to authenticate the remote party. 
		/// </value>
		public X509Certificate Certificate
		{
			get
			{
				return certificate;
			}
			// The certificate details are fixed by the constructor; only Accepted can be changed
			// by a handler.
			private set
			{
				certificate = value;
			}
		}

		/// <summary>
		/// Gets an <see cref="T:System.Security.Cryptography.X509Certificates.X509Chain" /> object 
		/// that can be used to build the X.509 chain.
		/// </summary>
		public X509Chain Chain
		{
			get
			{
				return chain;
			}
			private set
			{
				chain = value;
			}
		}

		/// <summary>
		/// Gets an <see cref="T:System.Net.Security.SslPolicyErrors" /> flag, 
		/// that describes the current error and encapsulates the possible errors.
		/// </summary>
		public SslPolicyErrors SslPolicyErrors
		{
			get
			{
				return sslPolicyErrors;
			}
			private set
			{
				sslPolicyErrors = value;
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="T:System.Boolean" /> flag 
		/// that indicates whether an SSL certificate is trusted.
		/// </summary>
		/// <value>
		/// true if the certificate if accepted; otherwise, false. The default value is false.
		/// </value>
		public bool Accepted
		{
			// Stays false unless a handler sets it, so a certificate is not marked as trusted
			// unless some handler explicitly accepts it.
			get
			{
				return accepted;
			}
			set
			{
				accepted = value;
			}
		}

		/// <summary>
		/// Takes the certificate, chain and policy errors reported for the remote party and stores
		/// them without checking them; the chain may be used to build the X.509 chain.
		/// </summary>
		public CertificateValidationEventArgs(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			Certificate = certificate;
			Chain = chain;
			SslPolicyErrors = sslPolicyErrors;
		}
	}
}
