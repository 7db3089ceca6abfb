/*
 * Describes which segment of a split SMS a message carries, read from the message itself.
 * FromMessage first looks at the user data headers: an 8-bit concatenation header, then a 16-bit
 * one. If both are present, the 16-bit values replace the 8-bit ones. If there is no user data, or
 * the headers give a total of zero, it falls back to FromParameters, which reads the separate SAR
 * reference, total and sequence parameters. Either path returns null when it finds no usable
 * concatenation data.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using ParameterContracts;
using UserDataContracts;

namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// Split message concatenation parameters
    /// </summary>
    public partial class Concatenation
    {
        /// <summary>
        /// Gets concatenation reference number
        /// </summary>
        public ushort ReferenceNumber { get; }

        /// <summary>
        /// Gets total split messages count
        /// </summary>
        public byte Total { get; }

        /// <summary>
        /// Gets current sequence number
        /// </summary>
        public byte SequenceNumber { get; }

        /// <summary>
        /// Values are stored as given; nothing checks that the sequence lies within 1..Total.
        /// </summary>
        internal Concatenation(ushort referenceNumber, byte total, byte sequenceNumber)
        {
            ReferenceNumber = referenceNumber;
            Total = total;
            SequenceNumber = sequenceNumber;
        }

        /// <inheritdoc/>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
		{
            // The reference prints as four lowercase hex digits, e.g. 258, 3, 1 gives "ref.0102
            // total.3 seq.1".
            return string.Format("ref.{0:x4} total.{1} seq.{2}", ReferenceNumber, Total, SequenceNumber);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Concatenation FromMessage<T>(T holder) where T : class, IUserDataHolder, IParameterHolder
		{
			// A null holder yields null rather than a concatenation.
			if(holder == null) return null;

			// Use headers first
			if(holder.UserData != null)
			{
				ushort referenceNumber = 0;
				byte totalSegments = 0, segmentSequence = 0;

				// check 8-bit headers
				var headers = holder.UserData.Headers.Of<Headers.ConcatenatedShortMessages8bit>();
				if(headers != null && headers.Count > 0)
				{
					referenceNumber = headers[0].ReferenceNumber;
					totalSegments = headers[0].Total;
					segmentSequence = headers[0].SequenceNumber;
				}

				// check 16-bit headers
				var headers16 = holder.UserData.Headers.Of<Headers.ConcatenatedShortMessage16bit>();
				// This is checked after the 8-bit header, so when both are present the 16-bit
				// header wins.
				if(headers16 != null && headers16.Count > 0)
				{
					referenceNumber = headers16[0].ReferenceNumber;
					totalSegments = headers16[0].Total;
					segmentSequence = headers16[0].SequenceNumber;
				}

				// short it out if it is a valid concatenation
				if(totalSegments > 0)
				{
					// The header path needs only a nonzero total, so a sequence number of 0 is
					// still accepted here.
					return new Concatenation(referenceNumber, totalSegments, segmentSequence);
				}
			}

            // Reached when there is no user data or the headers yielded total 0.
            return FromParameters( holder );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Concatenation FromParameters<T>(T holder) where T : class, IParameterHolder
		{
            if (holder.Parameters != null && holder.Parameters.Count > 0)
            {
                ushort referenceNumber = 0;
                byte totalSegments = 0, segmentSequence = 0;

                // Only the first parameter of each type is used, and a missing one leaves its
                // value at 0.
                var parRef = holder.Parameters.Of<Parameters.SARReferenceNumberParamter>().FirstOrDefault();
                if(parRef != null)
                {
                    referenceNumber = parRef.ReferenceNumber;
                }

                var parTotal = holder.Parameters.Of<Parameters.SARTotalSegmentsParameter>().FirstOrDefault();
                if(parTotal != null)
                {
                    totalSegments = parTotal.TotalSegments;
                }

                var parSequence = holder.Parameters.Of<Parameters.SARSequenceNumberParameter>().FirstOrDefault();
                if(parSequence != null)
                {
                    segmentSequence = parSequence.SequenceNumber;
                }

                // Unlike the header path, the sequence must also be nonzero: total 3 with no
                // sequence parameter returns null. The reference may still be 0.
                if(totalSegments > 0 && segmentSequence > 0)
                {
                    return new Concatenation(referenceNumber, totalSegments, segmentSequence);
                }
            }
            return null;
        }
    }
}
