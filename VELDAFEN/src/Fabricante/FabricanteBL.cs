/*
 * Creates, reads, updates, deactivates and lists manufacturers by delegating to FabricanteDAO,
 * with a new DAO for each call. A new manufacturer starts active and is stamped with the current
 * local time. An update loads the stored entity and changes only its description.
 */
using System;
using System.Collections.Generic;
using WELMERA.Fabricante;

namespace VELDAFEN.Fabricante
{
    public class FabricanteBL
    {
       

        /// <summary>
        /// Returns the id produced by the DAO insert.
        /// </summary>
        public Int32 inserirFabricante(String Descricao)
        {
            WELMERA.Fabricante.FabricanteDAO fd = new WELMERA.Fabricante.FabricanteDAO();

            WELMERA.FABRICANTE f = new WELMERA.FABRICANTE();

            f.FABRICANTE_ATIVO = true;
            f.FABRICANTE_DATA_CADASTRO = DateTime.Now;            
            f.FABRICANTE_DESCRICAO = Descricao;          

            //adiciona o fabricante e retorna seu Id  
            return fd.inserirFabricante(f);
        }

        public WELMERA.FABRICANTE obterFabricante(Int32 idFabricante)
        {
            WELMERA.Fabricante.FabricanteDAO fd = new WELMERA.Fabricante.FabricanteDAO();

            return fd.obterFabricante(idFabricante);
        }

        public Boolean desativarFabricante(Int32 idFabricante)
        {
            WELMERA.Fabricante.FabricanteDAO fd = new WELMERA.Fabricante.FabricanteDAO();
            return fd.desativarFabricante(idFabricante);
        }

        /// <summary>
        /// The entity is loaded through obterFabricante, which uses its own DAO, and saved through
        /// a second DAO instance. Only FABRICANTE_DESCRICAO changes; the active flag and the
        /// registration date are kept.
        /// </summary>
        public Boolean atualizarFabricante(Int32 idFabricante, String Descricao)
        {
            WELMERA.FABRICANTE f = obterFabricante(idFabricante);

            WELMERA.Fabricante.FabricanteDAO fd = new WELMERA.Fabricante.FabricanteDAO();

            f.FABRICANTE_DESCRICAO = Descricao;
            return fd.atualizarFabricante(f);
        }

        public List<WELMERA.FABRICANTE> obterFabricantesAtivos(String nome)
        {
            return new FabricanteDAO().obterFabricantesAtivos(nome);
        }
    }
}
