using System.Collections.Generic;
using LicenseWebAPI.Controllers.Models;

namespace LicenseWebAPI.Local
{
	// Token: 0x0200002F RID: 47
	internal class LicenseInfoModelCompare : IEqualityComparer<LicenseInfoModel>
	{
		// Token: 0x06000630 RID: 1584 RVA: 0x000477C8 File Offset: 0x000459C8
		public bool Equals(LicenseInfoModel x, LicenseInfoModel y)
		{
			// Reference equality also covers the case where both arguments are null.
			if ((object)x == (object)y)
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}
			// Two models are equal on LicenseKey alone. All other fields are ignored.
			return x.LicenseKey == y.LicenseKey;
		}

		// Token: 0x06000631 RID: 1585 RVA: 0x000477E8 File Offset: 0x000459E8
		public int GetHashCode(LicenseInfoModel infoModel)
		{
			if (infoModel == null)
			{
				return 0;
			}
			int num = ((infoModel.LicenseKey == null) ? 0 : infoModel.LicenseKey.GetHashCode());
			int num2 = ((infoModel.ExpireDate == null) ? 0 : infoModel.ExpireDate.GetHashCode());
			return num ^ num2;
		}
	}
}
