using Microsoft.EntityFrameworkCore.Metadata.Builders;
using QUAROZO.Domain.Models.Others;

namespace QUAROZO.Domain.Models.Settings
{
}
