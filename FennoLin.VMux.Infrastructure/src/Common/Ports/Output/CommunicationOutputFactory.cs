using System;
using System.Collections.Generic;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
    public class CommunicationOutputFactory : ICommunicationOutputFactory
    {
        private readonly Dictionary<OutputPortType, ICommunication> _communicationOutputDictionary;

        public CommunicationOutputFactory(Dictionary<OutputPortType,ICommunication> communicationOutputDictionary)
        {
            _communicationOutputDictionary = communicationOutputDictionary;
        }

        /// <summary>
        /// An unknown type fails here and never returns null. The error is raised as
        /// ArgumentNullException, with the text as the parameter name.
        /// </summary>
        public ICommunication GetOutputPortByOutputPortType(OutputPortType outputPortType)
        {
            if (!_communicationOutputDictionary.TryGetValue(outputPortType, out var outputPort))
            {
               throw new ArgumentNullException($"OutputPortType {outputPortType} is not available!");
            }

            return outputPort;
        }
    }

}
