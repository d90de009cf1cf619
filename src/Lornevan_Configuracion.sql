-- Schema that AhoraConexion.DameValorParametro reads: one value per parameter and branch (-1: every branch).
CREATE TABLE Lornevan_Configuracion (
    IdDelegacion int NOT NULL,
    Parametro varchar(100) NOT NULL,
    Valor varchar(4000) NULL
);
