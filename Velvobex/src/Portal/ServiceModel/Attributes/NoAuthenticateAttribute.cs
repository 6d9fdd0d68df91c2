/*
 * Attribute with no members or data; only its presence can matter.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Attributes;
public class NoAuthenticateAttribute : Attribute {
  
}
