/*
 * Lets a module add its object maps to an AutoMapper profile expression.
 */
using AutoMapper;

namespace Selnotor.DataModels
{
    public interface IMapCreator
    {
        void CreateMap(IProfileExpression mapper);
    }
}
