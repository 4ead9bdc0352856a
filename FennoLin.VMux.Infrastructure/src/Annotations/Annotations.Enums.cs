using System;

namespace FennoLin.VMux.Infrastructure.Annotations
{

public enum AssertionConditionType
{
  IS_TRUE = 0,
  IS_FALSE = 1,
  IS_NULL = 2,
  IS_NOT_NULL = 3,
}

[Flags]
public enum CollectionAccessType
{

  None = 0,
  Read = 1,
  ModifyExistingContent = 2,
  /// <summary>
  /// 6 | 2 is 6, so UpdatedContent includes ModifyExistingContent.
  /// </summary>
  UpdatedContent = 6 | ModifyExistingContent,

}
[Flags]
public enum ImplicitUseKindFlags
{
  /// <summary>
  /// Combined value 7: Access | Assign | InstantiatedWithFixedConstructorSignature.
  /// </summary>
  Default = InstantiatedWithFixedConstructorSignature
            | Access
            | Assign,

  Access = 1,


  Assign = 2,


  InstantiatedWithFixedConstructorSignature = 4,


  InstantiatedNoFixedConstructorSignature = 8,

}

[Flags]
public enum ImplicitUseTargetFlags
{
  Default = Itself,
  Itself = 1,
  Members = 2,
  WithMembers = Itself | Members
}

}
